/*
 * Forwards directory existence checks and creation to System.IO.Directory, so callers can
 * substitute a fake through IDirectoryWrapper.
 */
namespace HooksService.Model.Wrappers
{
    using System.IO;
    using Interfaces;

    public class DirectoryWrapper : IDirectoryWrapper
    {
        public bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
