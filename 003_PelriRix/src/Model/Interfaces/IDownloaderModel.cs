namespace PelriRix.Model.Interfaces
{
    public interface IDownloaderModel
    {
        /// <summary>
        /// Downloads the latest Click.
        /// </summary>
        /// <returns>Returns true if the download succeeds.</returns>
        public bool DownloadClick();
        /// <summary>
        /// Installs the latest Click.
        /// </summary>
        /// <returns>Returns true if the installation succeeds.</returns>
        public bool InstallClick();
    }
}
