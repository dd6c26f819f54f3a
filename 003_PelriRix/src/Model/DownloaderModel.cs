/*
 * Links a downloader to an installer. DownloadClick saves the latest installer in the user's local
 * Temp folder and records its file name, and InstallClick then passes that folder joined with the
 * name to the installer.
 */
using PelriRix.Model.Interfaces;
using System;

namespace PelriRix.Model
{
    public class DownloaderModel : IDownloaderModel
    {
        private readonly IClickInstaller installer;
        private readonly IDownloader downloader;
        private readonly string clickInstallerPath;
        private string downloadedFileName;

        public DownloaderModel(IClickInstaller inst, IDownloader down)
        {
            installer = inst;
            downloader = down;
            clickInstallerPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp";
            downloadedFileName = string.Empty;
        }

        public bool DownloadClick()
        {
            var result = downloader.DownloadLatestClick(clickInstallerPath);
            if(result)
            {
                downloadedFileName = downloader.GetDownloadedFileName();
            }
            return result;
        }

        public bool InstallClick()
        {
            // Before a successful download the name is empty, so the path passed ends in a
            // backslash.
            return installer.InstallClick(clickInstallerPath + @"\" + downloadedFileName);
        }
    }
}
