/*
 * Decides whether the downloader prompt should be suppressed for a user. The answer is true only
 * when the parameter is "-DontShowAgain" (ignoring case and surrounding whitespace) and a marker
 * file exists under that user's local application data folder. Any failure to resolve or
 * impersonate the user is logged and gives false.
 */
using HooksService.Model.Interfaces;
using HooksService.Model.Wrappers.Interfaces;
using System;

namespace HooksService.Model
{
    public class DontShowDownloaderAgainChecker : IDontShowDownloaderAgainChecker
    {
        private readonly IIdentityManager identity;
        private readonly IServiceLogger logger;
        private readonly IEnvironmentWrapper environment;
        private readonly IFileWrapper file;

        private const string ParamConst = "-DontShowAgain";
        public DontShowDownloaderAgainChecker(IIdentityManager ident, IServiceLogger logger, IEnvironmentWrapper environment, IFileWrapper file)
        {
            this.identity = ident;
            this.logger = logger;
            this.environment = environment;
            this.file = file;
        }


        public bool IsDontShowAgain(string user, string param)
        {
            if(string.IsNullOrWhiteSpace(param))
            {
                return false;
            }
            if (!param.Trim().Equals(ParamConst, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // Relative marker path. It is appended to the local app-data path that is resolved
            // while impersonating.
            string path = @"\hp\hpclkdrvawr";
            try
            {

                // Impersonation makes the environment lookup return the requested user's folder
                // rather than the service account's. Both the identity and the impersonation
                // context are disposed on leaving the blocks.
                using (var winUser = identity.TryGetUserIdentity(user))
                {
                    using (winUser.Impersonate())
                    {                        
                        path = this.environment.GetAppDataLocalPath() + path; 
                    }
                }
            }catch(Exception exc)
            {
                logger.LogException(exc, string.Format ("Exception impersonating Click Downloader [{0}]: ", exc.HResult));
                return false;
            }
            // The existence check runs after impersonation has ended, under the service's own
            // account.
            return this.file.Exists(path);
        }
        

       
    }
}
