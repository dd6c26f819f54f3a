using System;
using System.Linq;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Microsoft.Win32;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities
{
    /// <summary>
    /// Reads, creates and deletes registry keys and entries.
    /// </summary>
    public static class HPDesignjetModifyRegistry
    {
        /// <summary>
        /// Reads a registry entry.
        /// </summary>
        /// <returns>The entry's value, or null when the key or the entry does not exist.</returns>
        public static object ReadRegisterEntry(string name, string keyPath, HPDesignjetTypeOfRegistryBase baseKey, RegistryView registryView)
        {
            using (RegistryKey key = OpenKey(keyPath, baseKey, registryView, false))
            {
                return key?.GetValue(name);
            }
        }

        /// <summary>
        /// Tells whether a registry entry exists.
        /// </summary>
        public static bool ExistRegisterEntry(string name, string keyPath, HPDesignjetTypeOfRegistryBase baseKey)
        {
            return ExistRegisterEntry(name, keyPath, baseKey, RegistryView.Default);
        }

        /// <summary>
        /// Tells whether a registry entry exists in the given view.
        /// </summary>
        public static bool ExistRegisterEntry(string name, string keyPath, HPDesignjetTypeOfRegistryBase baseKey, RegistryView registryView)
        {
            return ReadRegisterEntry(name, keyPath, baseKey, registryView) != null;
        }

        /// <summary>
        /// Opens a registry key for reading.
        /// </summary>
        /// <returns>The key, or null when it does not exist.</returns>
        public static RegistryKey GetKeyRegister(string keyPath, HPDesignjetTypeOfRegistryBase baseKey)
        {
            return OpenKey(keyPath, baseKey, RegistryView.Default, false);
        }

        /// <summary>
        /// Tells whether a registry key exists in the given view.
        /// </summary>
        public static bool ExistKeyRegister(string keyPath, RegistryView registryView, HPDesignjetTypeOfRegistryBase baseKey)
        {
            using (RegistryKey key = OpenKey(keyPath, baseKey, registryView, false))
            {
                return key != null;
            }
        }

        /// <summary>
        /// Counts the subkeys of a registry key.
        /// </summary>
        /// <returns>The number of subkeys, zero when the key does not exist.</returns>
        public static int CountRegistrySonKeys(string keyPath, HPDesignjetTypeOfRegistryBase baseKey)
        {
            using (RegistryKey key = OpenKey(keyPath, baseKey, RegistryView.Default, false))
            {
                return key?.SubKeyCount ?? 0;
            }
        }

        /// <summary>
        /// Creates a registry key, and the missing keys of its parent path.
        /// </summary>
        public static bool CreateKeyRegister(string keyName, string parentPath, HPDesignjetTypeOfRegistryBase baseKey)
        {
            try
            {
                using (RegistryKey root = OpenBaseKey(baseKey, RegistryView.Default))
                using (RegistryKey key = root.CreateSubKey(parentPath.Trim('\\') + "\\" + keyName))
                {
                    return key != null;
                }
            }
            catch (Exception ex)
            {
                HPDIntegratedInstallerLogger.Logger.Error("HPDesignjetModifyRegistry:CreateKeyRegister() ---> " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Creates or overwrites an entry of an existing registry key; with RegistryValueKind.Unknown the kind follows the value.
        /// </summary>
        public static bool CreateRegisterEntry(string name, string value, string keyPath, HPDesignjetTypeOfRegistryBase baseKey, RegistryValueKind valueKind)
        {
            try
            {
                using (RegistryKey key = OpenKey(keyPath, baseKey, RegistryView.Default, true))
                {
                    if (key == null)
                    {
                        return false;
                    }

                    if (valueKind == RegistryValueKind.Unknown)
                    {
                        key.SetValue(name, value);
                    }
                    else
                    {
                        key.SetValue(name, value, valueKind);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                HPDIntegratedInstallerLogger.Logger.Error("HPDesignjetModifyRegistry:CreateRegisterEntry() ---> " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Deletes a registry key with all its subkeys.
        /// </summary>
        /// <returns>True when the key existed and was deleted.</returns>
        public static bool DeleteKeyTreeRegister(string keyName, string parentPath, HPDesignjetTypeOfRegistryBase baseKey)
        {
            try
            {
                using (RegistryKey parent = OpenKey(parentPath, baseKey, RegistryView.Default, true))
                {
                    if (parent == null || !parent.GetSubKeyNames().Contains(keyName, StringComparer.OrdinalIgnoreCase))
                    {
                        return false;
                    }

                    parent.DeleteSubKeyTree(keyName);
                    return true;
                }
            }
            catch (Exception ex)
            {
                HPDIntegratedInstallerLogger.Logger.Error("HPDesignjetModifyRegistry:DeleteKeyTreeRegister() ---> " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Finds the subkey of a path, in the local machine hive and then in the current user hive, whose entry holds the given value.
        /// </summary>
        /// <param name="baseKey">The hive where the subkey was found; the local machine when none was.</param>
        /// <returns>The subkey's full path, or an empty string when no subkey holds the value.</returns>
        public static string SearchRegistryEntryInAllSubkeys(string entryName, string entryValue, string path, RegistryView registryView, out HPDesignjetTypeOfRegistryBase baseKey)
        {
            foreach (HPDesignjetTypeOfRegistryBase hive in new[] { HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, HPDesignjetTypeOfRegistryBase.HKeyCurrentUser })
            {
                using (RegistryKey key = OpenKey(path, hive, registryView, false))
                {
                    foreach (string subKeyName in key?.GetSubKeyNames() ?? new string[0])
                    {
                        using (RegistryKey subKey = key.OpenSubKey(subKeyName))
                        {
                            if (string.Equals(subKey?.GetValue(entryName)?.ToString(), entryValue, StringComparison.Ordinal))
                            {
                                baseKey = hive;
                                return path.Trim('\\') + "\\" + subKeyName;
                            }
                        }
                    }
                }
            }

            baseKey = HPDesignjetTypeOfRegistryBase.HKeyLocalMachine;
            return string.Empty;
        }

        private static RegistryKey OpenKey(string keyPath, HPDesignjetTypeOfRegistryBase baseKey, RegistryView registryView, bool writable)
        {
            if (string.IsNullOrEmpty(keyPath))
            {
                return null;
            }

            using (RegistryKey root = OpenBaseKey(baseKey, registryView))
            {
                return root.OpenSubKey(keyPath.Trim('\\'), writable);
            }
        }

        private static RegistryKey OpenBaseKey(HPDesignjetTypeOfRegistryBase baseKey, RegistryView registryView)
        {
            switch (baseKey)
            {
                case HPDesignjetTypeOfRegistryBase.HKeyClassesRoot:
                    return RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, registryView);
                case HPDesignjetTypeOfRegistryBase.HKeyCurrentUser:
                    return RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, registryView);
                case HPDesignjetTypeOfRegistryBase.HKeyUsers:
                    return RegistryKey.OpenBaseKey(RegistryHive.Users, registryView);
                case HPDesignjetTypeOfRegistryBase.HKeyCurrentConfig:
                    return RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, registryView);
                case HPDesignjetTypeOfRegistryBase.LocalMachine_HKLAM_64:
                    return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                default:
                    return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);
            }
        }
    }
}
