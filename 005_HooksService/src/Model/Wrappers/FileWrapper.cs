namespace HooksService.Model.Wrappers
{
    using System.IO;
    using Interfaces;

    /// <summary>
    /// Wrapper for the File object so it can be mocked for testing.
    /// </summary>
    public class FileWrapper : IFileWrapper
    {
        /// <summary>
        /// Pass-throughs to System.IO.File; the caller disposes the returned readers and writers.
        /// </summary>
        public StreamReader OpenText(string path)
        {
            return File.OpenText(path);
        }

        public StreamWriter AppendText(string path)
        {
            return File.AppendText(path);
        }

        /// <summary>
        /// Overwrites an existing file, whereas AppendText creates a missing one.
        /// </summary>
        public StreamWriter CreateText(string path)
        {
            return File.CreateText(path);
        }

        public bool Exists(string path)
        {
            return File.Exists(path);
        }
    }
}
