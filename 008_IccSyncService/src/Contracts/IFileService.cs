using IccSyncCommon.Models;
using System.Collections.Generic;

namespace IccSyncService.Contracts
{
    /// <summary>
    /// Reads and writes the profile files and the persistence file.
    /// </summary>
    public interface IFileService
    {
        bool FileExists(string path);
        IEnumerable<Icc> GetIccListFromXml(string path);
        IEnumerable<Icc> GetLocalProfiles(string folder, string extension);
        bool SaveIccs(List<Icc> iccs, string path);
        bool CreateDirectory(string filePath);
        bool ByteArrayToFile(byte[] bytes, string path);
        string ByteArrayChecksum(byte[] bytes);
    }
}
