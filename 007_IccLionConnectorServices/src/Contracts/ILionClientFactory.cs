using System;

namespace IccLionConnector.Contracts
{
    /// <summary>
    /// Gives channels to the Lion Paper Management service.
    /// </summary>
    public interface ILionClientFactory
    {
        ILionPaperManagement GetChannel(Uri uri);
    }
}
