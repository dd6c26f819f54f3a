/*
 * Implements the service operations by delegating to injected collaborators. Only
 * InstallLatestClick has logic of its own. It checks the opt-out first, then the remote index,
 * then the installed version, and runs the downloader last. The other methods pass their arguments
 * straight through.
 */
namespace HooksService.Model
{
    using System;
    using System.Linq;

    using Interfaces;

    public class ServiceModel : IServiceModel
    {
        private readonly IVersionChecker clickVersionChecker;
        private readonly IDownloader clickDownloader;
        private readonly ILauncher clickLauncher;
        private readonly ISWLSManager swlsManager;
        private readonly IPreviewStatusChecker previewStatusChecker;

        /// <summary>
        /// Returned unchanged by GetServerPort.
        /// </summary>
        private readonly ushort defaultServerPort = 45134;
        private readonly string clickTarget = "IXVEVO Click";

        private readonly IDontShowDownloaderAgainChecker dontShowDownloaderAgainChecker;

        public ServiceModel(IVersionChecker checker, IDownloader downloader, ILauncher launcher, ISWLSManager swlsMan, IPreviewStatusChecker previewStatusChecker, IDontShowDownloaderAgainChecker dontShowDownloaderAgainChecker)
        {
            this.clickVersionChecker = checker;
            this.clickDownloader = downloader;
            this.clickLauncher = launcher;
            this.swlsManager = swlsMan;
            this.previewStatusChecker = previewStatusChecker;
            this.dontShowDownloaderAgainChecker = dontShowDownloaderAgainChecker;
        }

        public ushort GetServerPort()
        {
            return defaultServerPort;
        }

        public string GetClickVersion(string user)
        {
            return this.clickVersionChecker.CheckVersion(user);
        }

        /// <summary>
        /// dontShowAgain is used twice: once to decide on the opt-out, and again as the argument
        /// handed to the downloader.
        /// </summary>
        public void InstallLatestClick(string user, string dontShowAgain)
        {
            // First check whether the user has opted out of install/update, if so just return
            if (this.dontShowDownloaderAgainChecker.IsDontShowAgain(user, dontShowAgain))
            {
                return;
            }

            String clickIndex = this.swlsManager.GetSWLSIndexString();
            Version latestVersion = this.swlsManager.GetTargetSoftwareVersions(clickIndex, clickTarget).Keys.Max();
            string version = GetClickVersion(user);
            // The not-installed sentinel skips parsing and goes straight to the download.
            if (ClickVersionChecker.NotInstalled != version)
            {
                // A registry value that isn't a valid version string makes this constructor throw
                // out of the method.
                Version v = new Version(version);
                if (v >= latestVersion)
                {
                    return;
                }
            }

            this.clickDownloader.RunDownloader(user, dontShowAgain);
        }

        public void LaunchClickWithParam(string user, string param)
        {
            this.clickLauncher.LaunchWithParam(user, param);
        }

        public string GetPreviewStatus(string user)
        {
            return previewStatusChecker.GetPreviewStatus(user);
        }

        public string SetPreviewStatus(string user, string param)
        {
            return previewStatusChecker.SetPreviewStatus(user, param);
        }
    }
}
