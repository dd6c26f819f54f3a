using Com.Hp.Evraria.Lfp.Ins.Presentation.Installation;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces
{
    /// <summary>
    /// Fetches installer packages for components; GetDownloadedFileName reports the file name of
    /// the most recent successful download.
    /// </summary>
    public interface IDownloader
    {
        bool DownloadLatestComponent(string downloadPath, InstallConfigurationBase component);

        /// <summary>
        /// To return the name of the latest file downloaded.
        /// </summary>
        /// <returns>the name of the last component downloaded</returns>
        string GetDownloadedFileName();
    }
}
