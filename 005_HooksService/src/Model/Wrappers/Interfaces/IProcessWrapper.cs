namespace HooksService.Model.Wrappers.Interfaces
{
    /// <summary>
    /// Interface to expose the Process methods used by the service.
    /// </summary>
    public interface IProcessWrapper
    {
        /// <summary>
        /// GetLastOutput returns output kept from the most recent Start call.
        /// </summary>
        void Start(string fileName, string arguments);
        string GetLastOutput();
    }
}
