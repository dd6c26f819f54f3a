namespace HooksService.Model.Interfaces
{
    /// <summary>
    /// Declares launching the application for a user with an optional argument.
    /// </summary>
    public interface ILauncher
    {
        void LaunchWithParam(string user, string param);
    }
}
