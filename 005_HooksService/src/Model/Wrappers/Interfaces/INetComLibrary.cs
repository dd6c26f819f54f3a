using NetComLibrary;

namespace HooksService.Model.Wrappers.Interfaces
{
    /// <summary>
    /// Interface to expose the INetComLibrary methods used by the service.
    /// </summary>
    public interface INetComLibrary
    {
        /// <summary>
        /// Returns a server id that every other call needs; the int results are status codes.
        /// </summary>
        uint CreateServer(ushort port);
        int AddEndpoint(uint serverId, string endpointName, EndpointDelegate endpointFunction);
        int StartServer(uint serverId);
        int StopServer(uint serverId);
        int DestroyServer(uint serverId);
    }
}
