/*
 * Adds each listed app package family to the Windows loopback exemption list by running
 * checknetisolation through PowerShell, one process per family. A family counts as done only if
 * the captured output is exactly OK. followed by CRLF. Any other output, or an exception, is
 * logged and the loop moves on to the next family.
 */
namespace HooksService.Model
{
    using System;
    using System.Collections.Generic;

    using Interfaces;
    using Wrappers.Interfaces;

    /// <summary>
    /// Performs the loopback command
    /// </summary>
    public class LoopbackEnabler : ILoopbackEnabler
    {
        /// <summary>
        /// Package family names passed to -n. Adding entries here exempts more packages.
        /// </summary>
        private readonly List<string> FamilyNames = new List<string>
        {
            "AD2F1837.HPClickDriver_v10z8vjag6ke6",
        };

        private readonly string SuccessResult = "OK.\r\n";

        // dependencies
        private readonly IServiceLogger logger;
        private readonly IProcessWrapper process;

        public LoopbackEnabler(IServiceLogger log, IProcessWrapper procw)
        {
            this.logger = log;
            this.process = procw;
        }

        public void EnableLoopbackForPSA()
        {
            foreach (string family in FamilyNames)
            {
                try
                {
                    // Start reads all standard output before returning, so GetLastOutput below
                    // refers to this run.
                    this.process.Start("powershell.exe", "-Command \"checknetisolation loopbackexempt -a -n='" + family + "'\"");

                    string output = this.process.GetLastOutput();

                    // The comparison is exact and case-sensitive, including the trailing line
                    // break.
                    if (null == output || !output.Equals(SuccessResult))
                    {
                        this.logger.LogError("Failed to enable loopback for " + family + ". Output: " + (output??"null"));
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogException(ex, "Failed to enable loopback for " + family + ". Exception: " + ex.Message);
                }
            }
        }
    }
}
