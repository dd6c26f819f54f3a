/*
 * Forwards registry value reads to Microsoft.Win32.Registry.GetValue, where keyName starts with a
 * root key name such as HKEY_USERS.
 */
namespace HooksService.Model.Wrappers
{
    using Microsoft.Win32;
    using Interfaces;

    /// <summary>
    /// Wraps Registry for testing
    /// </summary>
    public class RegistryWrapper : IRegistry
    {
        public object GetValue(string keyName, string valueName, object defaultValue)
        {
            return Registry.GetValue(keyName, valueName, defaultValue);
        }
    }
}
