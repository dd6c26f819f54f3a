namespace HooksService.Model.Interfaces
{
    /// <summary>
    /// Declares starting a process as a user, either by executable path or by command line.
    /// </summary>
    public interface ILaunchManager
    {
        void LaunchAsUser(string user, string path, bool show = true);
        void LaunchCommandAsUser(string user, string commandLine, string currentDir, bool show = false);
    }
}
