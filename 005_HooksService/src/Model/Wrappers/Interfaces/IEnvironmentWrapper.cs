using System;

namespace HooksService.Model.Wrappers.Interfaces
{
    /// <summary>
    /// Interface to expose the Environment methods used by the service.
    /// </summary>
    public interface IEnvironmentWrapper
    {
        /// <summary>
        /// Gives access to environment expansion and per-user application data folders.
        /// </summary>
        string ExpandEnvironmentVariables(string name);
        string GetAppDataPath();
        string GetAppDataLocalPath();
    }
}
