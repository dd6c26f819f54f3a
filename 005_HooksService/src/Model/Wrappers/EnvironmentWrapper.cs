/*
 * Forwards environment-variable expansion and AppData folder lookups to System.Environment, so
 * callers can substitute them in tests.
 */
namespace HooksService.Model.Wrappers
{
    using System;

    using Interfaces;

    /// <summary>
    /// Wraps the Environment for testing
    /// </summary>
    public class EnvironmentWrapper : IEnvironmentWrapper
    {
        public string ExpandEnvironmentVariables(string name)
        {
            return Environment.ExpandEnvironmentVariables(name);
        }

        /// <summary>
        /// ClickDownloader and PreviewStatusChecker call the AppData lookups while impersonating.
        /// They rely on the lookups resolving for the thread's current user.
        /// </summary>
        public string  GetAppDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        public string GetAppDataLocalPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }
    }
}
