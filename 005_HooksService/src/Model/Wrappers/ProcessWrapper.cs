/*
 * Runs a program without the shell and keeps its standard output as text for the next
 * GetLastOutput call.
 */
namespace HooksService.Model.Wrappers
{
    using System.Diagnostics;
    using Interfaces;

    /// <summary>
    /// Wraps Process for testing
    /// </summary>
    public class ProcessWrapper : IProcessWrapper
    {
        /// <summary>
        /// Holds only the most recent Start's output. A Start that throws leaves the previous value
        /// in place.
        /// </summary>
        private string LastOutput;

        public ProcessWrapper()
        {

        }

        public void Start(string fileName, string arguments)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = fileName;
            startInfo.Arguments = arguments ?? string.Empty;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;

            using (Process process = new Process())
            {
                process.StartInfo = startInfo;
                process.Start();

                // ReadToEnd blocks until the child's standard output reaches end of stream,
                // usually when the child exits.
                LastOutput = process.StandardOutput.ReadToEnd();
            }
        }

        public string GetLastOutput()
        {
            return LastOutput;
        }
    }
}
