namespace PelriRix.Model.Interfaces
{
    public interface IDownloader 
    {
        /// <summary>
        /// Downloads the latest Click label.
        /// </summary>
        /// <param name="downloadPath">Path to download the label to.</param>
        /// <returns>False if something failed.</returns>
        public bool DownloadLatestClick(string downloadPath);

        /// <summary>
        /// DownloaderModel reads this only after a successful download and prepends the folder
        /// itself.
        /// </summary>
        public string GetDownloadedFileName();
    }
}
