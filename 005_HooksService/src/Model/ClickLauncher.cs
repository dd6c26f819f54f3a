/*
 * Starts the launcher executable in a user's session with an optional quoted argument. Any failure
 * is logged, not thrown.
 */
namespace HooksService.Model
{
    using System;
    using System.Text;

    using Interfaces;

    public class ClickLauncher : ILauncher
    {
        private readonly ILaunchManager impersonation;
        private readonly IServiceLogger logger;


        public ClickLauncher(IServiceLogger log, ILaunchManager imper)
        {
            this.impersonation = imper;
            this.logger = log;
        }

        public void LaunchWithParam(string user, string param)
        {
            // A null or empty param still leaves a trailing space. Nothing is trimmed here, so a
            // whitespace-only param is quoted and passed on.
            string cmd = "hpcpl.hpse " + (string.IsNullOrEmpty(param) ? string.Empty : QuoteArgument(param));
            try
            {
                // This relies on LaunchCommandAsUser's default for show, so the window is hidden.
                this.impersonation.LaunchCommandAsUser(user, cmd, @".\");
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex, "Exception invoking protocol launcher: ");
            }
        }

        /// <summary>
        /// Uses the same escaping as in ClickDownloader. For example, \\server\x becomes
        /// "\\server\x", because backslashes that are not before a quote or the end are copied
        /// unchanged.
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
