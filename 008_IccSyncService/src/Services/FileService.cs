/*
 * Keeps the synced profile list as XML through one XmlSerializer for List<Icc>, lists the profile
 * files of a folder, writes downloaded bytes and hashes them. Only ByteArrayToFile turns some
 * failures into false. The XML, folder and directory methods let exceptions escape and otherwise
 * return true.
 */
using IccSyncCommon.Models;
using IccSyncService.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace IccSyncService.Services
{
    /// <summary>
    /// Keeps the persistence file as XML and the profiles as files in the profile folder.
    /// </summary>
    public class FileService : IFileService
    {
        private readonly XmlSerializer m_serializer = new XmlSerializer(typeof(List<Icc>));

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public IEnumerable<Icc> GetIccListFromXml(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                // The whole list is read before the using block closes the stream. A document
                // whose root is not the serialized list makes Deserialize throw
                // InvalidOperationException.
                return (List<Icc>)m_serializer.Deserialize(stream);
            }
        }

        public IEnumerable<Icc> GetLocalProfiles(string folder, string extension)
        {
            // The pattern is "*" plus the extension, e.g. "*.icc". Each Icc takes the file name
            // without extension as IccName and has no queue or revision. Select is lazy, so every
            // enumeration builds new Icc objects over the one array of paths.
            return Directory.GetFiles(folder, "*" + extension)
                .Select(path => new Icc(Path.GetFileNameWithoutExtension(path), null, null, path));
        }

        public bool SaveIccs(List<Icc> iccs, string path)
        {
            // File.Create truncates an existing file first, so a Serialize that throws leaves it
            // empty or partial.
            using (FileStream stream = File.Create(path))
            {
                m_serializer.Serialize(stream, iccs);
            }
            return true;
        }

        /// <summary>
        /// Creates the folder that holds the given file.
        /// </summary>
        public bool CreateDirectory(string filePath)
        {
            // A bare file name has an empty directory name, which makes Directory.CreateDirectory
            // throw ArgumentException.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            return true;
        }

        public bool ByteArrayToFile(byte[] bytes, string path)
        {
            try
            {
                File.WriteAllBytes(path, bytes);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public string ByteArrayChecksum(byte[] bytes)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // BitConverter writes pairs such as "AB-01"; removing the dashes leaves 64
                // upper-case hex digits.
                return BitConverter.ToString(sha.ComputeHash(bytes)).Replace("-", string.Empty);
            }
        }
    }
}
