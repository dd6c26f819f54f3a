using System;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities
{
    /// <summary>
    /// ArchitectureOS a class that determinate if is a 64 or 32 Operative system.
    /// </summary>
    public static class ArchitectureOS
    {
        /// <summary>
        /// Gets are verifys the architecture operative system.
        /// </summary>
        public static string ArchitectureValue
        {
            get
            {
                // Any result other than 64-bit maps to "x86".
                if (!Is64Architecture())
                {
                    return "x86";
                }
                else
                {
                    return "x64";
                }
            }
        }

        /// <summary>
        /// verify if the operative system installed is 64 or 32 bits.
        /// </summary>
        /// <returns>true or false for the OS installed to 64 bits.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1302:DoNotHardcodeLocaleSpecificStrings", MessageId = "SYSTEM32", Justification = "Is necessary to ask if the folder contains.")]
        public static bool Is64Architecture()
        {
            bool isValidOS64Bit = false;

            // On 64-bit Windows the SystemX86 folder is SysWOW64, while on 32-bit Windows it
            // resolves to System32; the comparison is upper-cased with the invariant culture so it
            // is case-insensitive and independent of locale.
            if (!(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86).ToUpper(System.Globalization.CultureInfo.InvariantCulture).Contains("SYSTEM32")))
            {
                HPDIntegratedInstallerLogger.Logger.Info("ArchitectureOS:Is64Architecture() ---> This system has a 64-bits OS.");
                isValidOS64Bit = true;
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Info("ArchitectureOS:Is64Architecture() ---> This system has a 32-bits OS.");
            }

            return isValidOS64Bit;
        }
    }
}
