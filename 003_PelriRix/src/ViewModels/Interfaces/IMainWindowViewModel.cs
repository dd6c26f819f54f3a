namespace PelriRix.ViewModels.Interfaces
{
  public interface IMainWindowViewModel
  {
    /// <summary>
    /// Gets or sets the percentage the file is currently downloaded.
    /// </summary>
    public int CurrentPercentageDownloaded { get; set; }
  }
}
