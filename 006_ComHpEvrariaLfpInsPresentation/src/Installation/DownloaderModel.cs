/*
 * Downloads an installer component into the Temp folder under local application data. When the
 * download succeeds, it points the component's FilePath at the downloaded file so the install step
 * can run it.
 */
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Installation;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces;
using log4net;
using System;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Installation
{
    public class DownloaderModel : IDownloaderModel
    {
        readonly IDownloader downloader;

        readonly string clickInstallerPath;

        string downloadedFileName;

        public DownloaderModel(IDownloader down)
        {
            this.downloader = down;

            // Gives "<LocalAppData>\Temp" with no trailing separator, so DownloadComponent adds
            // one when it joins the file name.
            clickInstallerPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp";
            downloadedFileName = string.Empty;
        }

        /// <summary>
        /// Downloads the specified component.
        /// </summary>
        /// <param name="component">Component information to download.</param>
        /// <returns>False if there is missing info about filename or virtual path.</returns>
        public bool DownloadComponent(InstallConfigurationBase component)
        {
            bool result = downloader.DownloadLatestComponent(this.clickInstallerPath, component);

            if (result)
            {
                // Asked only after a successful download; on failure FilePath and this field keep
                // their earlier values.
                downloadedFileName = downloader.GetDownloadedFileName();

                component.FilePath = clickInstallerPath + "\\" + downloadedFileName;
            }
            return result;
        }
    }

}
