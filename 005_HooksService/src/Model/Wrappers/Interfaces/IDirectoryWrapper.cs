namespace HooksService.Model.Wrappers.Interfaces
{
    /// <summary>
    /// Interface to expose the Directory methods used by the service.
    /// </summary>
    public interface IDirectoryWrapper
    {
        /// <summary>
        /// Lets directory checks and creation be replaced in tests.
        /// </summary>
        bool Exists(string path);
        void CreateDirectory(string path);
    }
}
