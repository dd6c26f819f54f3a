namespace HooksService.Model.Interfaces
{
    /// <summary>
    /// Declares reading and writing a user's preview status as strings.
    /// </summary>
    public interface IPreviewStatusChecker
    {
        string GetPreviewStatus(string user);
        string SetPreviewStatus(string user, string param);
    }
}
