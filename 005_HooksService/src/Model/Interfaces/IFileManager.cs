namespace HooksService.Model.Interfaces
{
    using System;

    /// <summary>
    /// Interface to access files
    /// </summary>
    public interface IFileManager
    {
        string GetDirectoryFromPath(string filePath);

        /// <summary>
        /// Tests if the folder path exists
        /// </summary>
        /// <param name="folderPath">Folder path to test</param>
        /// <returns>True or False</returns>
        bool TestDirectoryExists(String folderPath);

        bool TestFileExists(string path);
        void CreateFolderTree(string folderPath);

        /// <summary>
        /// Reads the whole file into one string.
        /// </summary>
        string GetAllText(string path);

        void AppendAllText(string path, string contents);

        void AppendLine(string path, string line);

        /// <summary>
        /// PreviewStatusChecker uses this to store the preview status file, and catches any
        /// failure.
        /// </summary>
        void WriteTo(string path, string contents);
    }
}
