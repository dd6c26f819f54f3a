using System.IO;

namespace HooksService.Model.Wrappers.Interfaces
{
    /// <summary>
    /// Interface to expose the File methods used by the service.
    /// </summary>
    public interface IFileWrapper
    {
        /// <summary>
        /// The caller owns and must dispose each returned reader or writer.
        /// </summary>
        StreamReader OpenText(string path);
        StreamWriter AppendText(string path);
        StreamWriter CreateText(string path);
        bool Exists(string path);
    }
}
