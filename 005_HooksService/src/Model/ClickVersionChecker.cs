/*
 * Reports the installed version from the DisplayVersion value of an uninstall registry entry. It
 * tries the user's own hive under HKEY_USERS first, then the machine-wide key. A missing value or
 * any exception yields NotInstalled.
 */
namespace HooksService.Model
{
    using System;
    using Interfaces;
    using Wrappers.Interfaces;

    public class ClickVersionChecker : IVersionChecker
    {
        private readonly IRegistry registry;
        private readonly IIdentityManager identity;
        /// <summary>
        /// Sentinel returned when no version is found. ServiceModel compares the result against it
        /// so it can skip version parsing.
        /// </summary>
        public static readonly string NotInstalled = "0.0.0.0";

        public ClickVersionChecker(IRegistry reg, IIdentityManager ident)
        {
            this.registry = reg;
            this.identity = ident;
        }

        public string CheckVersion(string user)
        {
            try
            {
                string version = null;

                using (IWindowsIdentity userIdentity = identity.TryGetUserIdentity(user))
                {
                    // A null identity skips the per-user lookup and goes straight to the
                    // machine-wide key.
                    if (null != userIdentity)
                    {
                        string sid = userIdentity.GetSID();
                        string path = $"HKEY_USERS\\{sid}\\Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\hpclick";

                        // The SID selects the user's loaded hive. A value that isn't a string
                        // makes the cast throw, which ends in NotInstalled.
                        version = (string) this.registry.GetValue(path, "DisplayVersion", null);
                    }
                }

                if (null == version)
                {
                    version = (string)this.registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\hpclick", "DisplayVersion", null);
                }

                if (null == version)
                {
                    return NotInstalled;
                }

                return version;
            }
            catch (Exception)
            {
                // This catch covers identity failures, registry errors and bad casts alike.
                return NotInstalled;
            }
        }
    }
}
