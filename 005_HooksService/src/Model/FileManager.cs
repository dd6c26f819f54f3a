/*
 * Wraps file and directory access behind injected file, directory, path and environment wrappers,
 * so callers never touch the System.IO statics directly. Every method except GetDirectoryFromPath
 * first expands environment variables in the given path, so a value like %TEMP%\hooks.log is
 * resolved before the wrapper sees it. Each read or write opens, uses and disposes its own reader
 * or writer, so no handle outlives a call.
 */
using System.IO;
using HooksService.Model.Interfaces;
using HooksService.Model.Wrappers.Interfaces;

namespace HooksService.Model
{
    public class FileManager : IFileManager
    {
        private readonly IFileWrapper              file;
        private readonly IEnvironmentWrapper       env;
        private readonly IDirectoryWrapper         dir;
        private readonly IPathWrapper              path;

        public FileManager(IFileWrapper filew, IDirectoryWrapper dirw, IPathWrapper pathw, IEnvironmentWrapper envw)
        {
            file = filew;
            env = envw;
            dir = dirw;
            path = pathw;
        }

        public string GetDirectoryFromPath(string filePath)
        {
            // Unlike the other methods, this one does not expand environment variables, so a %VAR%
            // segment stays literal in the result.
            return path.GetDirectoryName(filePath);
        }

        public bool TestDirectoryExists(string folderPath)
        {
            string expanded = env.ExpandEnvironmentVariables(folderPath);
            return dir.Exists(expanded);
        }

        public void CreateFolderTree(string folderPath)
        {
            string expanded = env.ExpandEnvironmentVariables(folderPath);
            dir.CreateDirectory(expanded);
        }

        public bool TestFileExists(string path)
        {
            var expanded = env.ExpandEnvironmentVariables(path);
            return file.Exists(expanded);
        }

        public string GetAllText(string path)
        {
            var expanded = env.ExpandEnvironmentVariables(path);
            using (StreamReader reader = file.OpenText(expanded)) {
                // The reader is disposed after ReadToEnd returns, so the file handle is released
                // before the caller gets the text.
                return reader.ReadToEnd();
            }
        }

        public void AppendAllText(string path, string contents)
        {
            var expanded = env.ExpandEnvironmentVariables(path);
            // Disposing the StreamWriter at the end of this statement flushes the written
            // contents.
            using (StreamWriter writer = file.AppendText(expanded))
                writer.Write(contents);
        }

        public void AppendLine(string path, string line)
        {
            var expanded = env.ExpandEnvironmentVariables(path);
            using (StreamWriter writer = file.AppendText(expanded))
                writer.WriteLine(line);
        }

        public void WriteTo(string path, string contents)
        {
            var expanded = env.ExpandEnvironmentVariables(path);
            // Unlike the two append methods, this goes through CreateText rather than AppendText.
            using (StreamWriter writer = file.CreateText(expanded))
                writer.Write(contents);
        }
    }
}
