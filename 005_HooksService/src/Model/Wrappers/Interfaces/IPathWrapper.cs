namespace HooksService.Model.Wrappers.Interfaces
{
    /// <summary>
    /// Interface to expose the Path methods used by the service.
    /// </summary>
    public interface IPathWrapper
    {
        /// <summary>
        /// Lets path handling be replaced in tests.
        /// </summary>
        string GetDirectoryName(string path);
        string Combine(params string[] paths);
    }
}
