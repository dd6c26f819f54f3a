namespace HooksService.Model.Interfaces
{
    /// <summary>
    /// Declares running the downloader for a user with an optional argument.
    /// </summary>
    public interface IDownloader
    {
        void RunDownloader(string user, string param);
    }
}
