namespace HooksService.Model.Interfaces
{
    /// <summary>
    /// Declares a check for whether a user has opted out of the downloader.
    /// </summary>
    public interface IDontShowDownloaderAgainChecker
    {
        bool IsDontShowAgain(string user, string param);
    }
}
