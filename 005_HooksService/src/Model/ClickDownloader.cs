/*
 * Starts the downloader executable in a user's session, with an optional argument quoted for a
 * Windows command line. RunDownloader impersonates the user only long enough to resolve that
 * user's local AppData Temp folder, which becomes the working directory. It then hands the command
 * to ILaunchManager, which starts a visible process as the user. Failures in either step are
 * logged rather than thrown.
 */
namespace HooksService.Model
{
    using System;
    using System.Text;
    using Interfaces;

    /// <summary>
    /// This class is responsible for running the IXVEVO Click downloader.
    /// </summary>
    public class ClickDownloader : IDownloader
    {
        private readonly ILaunchManager impersonation;
        private readonly IServiceLogger logger;
        private readonly Wrappers.Interfaces.IEnvironmentWrapper environment;
        private readonly IIdentityManager identity;

        public ClickDownloader(IServiceLogger log, ILaunchManager imper, Wrappers.Interfaces.IEnvironmentWrapper envw, IIdentityManager ident)
        {
            this.impersonation = imper;
            this.logger = log;
            this.environment = envw;
            this.identity = ident;
        }

        public void RunDownloader(string user, string param)
        {
            // This working directory stays in use when the user's Temp folder can't be resolved.
            var dir = @".\";
            // A null or whitespace param leaves the executable name alone. Otherwise the trimmed
            // param is quoted and appended after one space.
            var commandLine = "hpclkdwn.hpse" + (String.IsNullOrWhiteSpace(param) ? String.Empty : " " + QuoteArgument(param.Trim()));

            try
            {
                using (Wrappers.Interfaces.IWindowsIdentity userIdentity = identity.TryGetUserIdentity(user))
                {
                    using (userIdentity.Impersonate())
                    {
                        // This path is resolved while impersonating, so it belongs to the
                        // requested user rather than the service account. The impersonation ends
                        // before the launch.
                        dir = this.environment.GetAppDataLocalPath() + @"\Temp\";
                    }
                }
            }
            catch (Exception ex)
            {
                // If anything in the block above throws, dir keeps .\ and the launch below still
                // goes ahead.
                this.logger.LogException(ex, $"Exception impersonating Click Downloader [{ex.HResult}]: ");
            }

            try
            {
                this.logger.LogInfo("Running downloader as user at location: " + dir);
                this.impersonation.LaunchCommandAsUser(user, commandLine, dir, true);
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex, $"Exception running Click Downloader [{ex.HResult}]: ");
            }
        }

        /// <summary>
        /// Quotes an argument so Windows command-line parsing gives it back unchanged. Backslashes
        /// are doubled only before a quote or the closing quote, and each quote is escaped. For
        /// example, a\"b becomes "a\\\"b", and C:\dir\ becomes "C:\dir\\".
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }

            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
    }
}
