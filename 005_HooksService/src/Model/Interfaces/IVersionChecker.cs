namespace HooksService.Model.Interfaces
{
    /// <summary>
    /// Contract for VesionChecker to be able to call its methods.
    /// </summary>
    public interface IVersionChecker
    {
        /// <summary>
        /// Looks up a version for the given user.
        /// </summary>
        string CheckVersion(string user);
    }
}
