namespace HooksService.Model.Wrappers.Interfaces
{
    /// <summary>
    /// Interface to expose the Registry methods used by the service.
    /// </summary>
    public interface IRegistry
    {
        /// <summary>
        /// Returns defaultValue when the key or value cannot be read.
        /// </summary>
        object GetValue(string keyName, string valueName, object defaultValue);
    }
}
