/*
 * Stores a per-user preview flag as a small JSON file in the user's roaming AppData folder.
 * GetFilePath impersonates the user only to resolve that folder, so the file is read or written
 * after the impersonation has ended. Reads go through IJsonHelper and fall back to "false" on any
 * failure; writes report "ok" or "ko".
 */
namespace HooksService.Model
{
    using System;

    using Interfaces;

    public class PreviewStatusChecker : IPreviewStatusChecker
    {
        private readonly IIdentityManager identity;
        private readonly IJsonHelper jsonHelper;
        private readonly IServiceLogger logger;
        private readonly IFileManager fileMan;

        public PreviewStatusChecker(IFileManager filem, Wrappers.Interfaces.IEnvironmentWrapper envw, IIdentityManager ident, IJsonHelper jsonHelper, IServiceLogger log)
        {
            this.identity = ident;
            this.jsonHelper = jsonHelper;
            this.logger = log;
            this.fileMan = filem;
            this.envWrapper = envw;
        }

        /// <summary>
        /// For example, a param of true gives WriteTo the text {"PreviewStatus": true}.
        /// </summary>
        public string SetPreviewStatus(string user, string param)
        {
            // params is value true/false
            string contents = "{\"PreviewStatus\": " + param + "}";
            try
            {
                string filePath = GetFilePath(user);
                this.fileMan.WriteTo(filePath, contents);
                return "ok";
            }
            catch (Exception e)
            {
                this.logger.LogException(e);
            }

            return "ko";
        }

        public string GetPreviewStatus(string user)
        {
            try
            {
                string filePath = GetFilePath(user);
                string contents = this.fileMan.GetAllText(filePath);
                var matches = this.jsonHelper.GetJsonMatchCollection(contents);
                if (null != matches && matches.Count > 0)
                {
                    // The first matched object decides, and a missing key gives null, which maps
                    // to "false". For example, {"PreviewStatus": true} returns "true".
                    return this.jsonHelper.GetValueFromMatch(matches[0], "PreviewStatus") ?? "false";
                }
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }

            // Reached when nothing matched or an exception was logged.
            return "false";
        }

        /// <summary>
        /// Throws if the identity can't be obtained or impersonated. Both public methods catch
        /// that.
        /// </summary>
        private string GetFilePath(string user)
        {
            using (Wrappers.Interfaces.IWindowsIdentity userIdentity = identity.TryGetUserIdentity(user))
            {
                using (userIdentity.Impersonate())
                {
                    return this.envWrapper.GetAppDataPath() + @"\hpclick\previewinfo.json";
                }
            }
        }

        /// <summary>
        /// Set by the constructor and used only by GetFilePath.
        /// </summary>
        private readonly Wrappers.Interfaces.IEnvironmentWrapper envWrapper;
    }
}
