/*
 * Forwards directory-name extraction and path joining to System.IO.Path, so callers can substitute
 * an IPathWrapper fake.
 */
namespace HooksService.Model.Wrappers
{
    using System.IO;
    using Interfaces;

    /// <summary>
    /// Wraps the internal Path for testing
    /// </summary>
    public class PathWrapper : IPathWrapper
    {
        public string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public string Combine(params string[] paths)
        {
            return Path.Combine(paths);
        }
    }
}
