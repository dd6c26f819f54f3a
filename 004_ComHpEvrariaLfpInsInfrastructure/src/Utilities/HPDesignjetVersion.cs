using System;
using System.Globalization;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Microsoft.Win32;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities
{
    /// <summary>
    /// It provides means to get and compare build version numbers.
    /// </summary>
    public static class HPDesignjetVersion
    {
        /// <summary>
        /// Read the registry entry for get the application version.
        /// </summary>
        /// <param name="registryAppOrDriverVersionField">Name of the registry field where Application/ Driver version is stored.</param>
        /// <param name="keyPath">the location in the system where to open the subKey.</param>
        /// <param name="baseKey">Base key set to open the path where the exist the value to read.</param>
        /// <param name="registryView">OS type view to search the registry entry.</param>
        /// <returns>The installed version if detected, an empty string otherwise.</returns>
        public static string GetVersionFromRegistry(string registryAppOrDriverVersionField, string keyPath, HPDesignjetTypeOfRegistryBase baseKey, RegistryView registryView)
        {
            string appVersion = string.Empty;
            try
            {
                // Any exception, including a null entry whose ToString call throws, is logged and
                // turns into an empty string.
                appVersion = HPDesignjetModifyRegistry.ReadRegisterEntry(registryAppOrDriverVersionField, keyPath, baseKey, registryView).ToString();
            }
            catch (Exception)
            {
                HPDIntegratedInstallerLogger.Logger.Info("HPDesignjetVersion:GetVersionFromRegistry()  ---> The path does not exist or application version is null.");
            }

            return appVersion;
        }

        /// <summary>
        /// Determines if a "installed" version is already on the latest version.
        /// </summary>
        /// <param name="versionInstalled">Detected installed version number.</param>
        /// <param name="versionConfigFile">The version from the config file.</param>
        /// <returns>True if there's a new version available, false otherwise.</returns>
        public static bool IsNewVersionAvailable(string versionInstalled, string versionConfigFile)
        {
            bool isNewVersionAvailable = false;

            // A null or empty version on either side means no update is reported.
            if (!string.IsNullOrEmpty(versionInstalled) && !string.IsNullOrEmpty(versionConfigFile))
            {
                // Convert to Version Object Class
                Version versionRegistry = ParseVersion(versionInstalled);
                // A config version that cannot be parsed is null, and CompareTo with null returns
                // a positive value, so no update is reported.
                Version versionConfig = ParseVersion(versionConfigFile);

                // Return the result of the compared versions
                if (versionRegistry != null && versionRegistry.CompareTo(versionConfig) < 0)
                {
                    // An update is flagged only when the installed version is strictly lower; for
                    // example "1.2.3" against "1.2.10" is true because fields are compared as
                    // numbers.
                    isNewVersionAvailable = true;
                }
            }

            return isNewVersionAvailable;
        }

        /// <summary>
        /// Convert a given date into a Version object that allow use compare.
        /// </summary>
        /// <param name="input">the input string or the date to convert.</param>
        /// <returns>the Date converted to a Version object.</returns>
        public static Version ParseVersion(string input)
        {
            const string FormattedString = "Input string '{0}' has been parsed to Version object successfully.";
            Version versionOutput = null;

            // Version.TryParse accepts two to four numeric parts, so "1.2" parses while "1" or
            // "1.2.x" yields null and logs an error.
            if (Version.TryParse(input, out versionOutput))
            {
                // The formatted message is built but never written to the log.
                string.Format(CultureInfo.CurrentCulture, FormattedString, input);
            }
            else
            {
                string notValidVersion = "Unable to determine the version from string.";

                HPDIntegratedInstallerLogger.Logger.Error(string.Format(CultureInfo.CurrentCulture, "HPDesignjetVersion:ParseVersion()  ---> {0}", notValidVersion));
            }

            return versionOutput;
        }
    }
}
