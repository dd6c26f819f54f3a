namespace HooksService.Model.Interfaces
{
    /// <summary>
    /// Contract for VesionChecker to be able to call its methods.
    /// </summary>
    public interface IVersionChecker
    {
        /// <summary>
        /// Looks up a version for the user identified by the given security identifier.
        /// </summary>
        string CheckVersion(string sid);
    }
}
