namespace PelriRix.Model.Interfaces
{
	public interface IClickInstaller
	{
		/// <summary>
		/// Installs the Click at the given path.
		/// </summary>
		/// <param name="pathFile">Path to the Click installer.</param>
		/// <returns>False if the installation failed.</returns>
		public bool InstallClick(string pathFile);
		/// <summary>
		/// Status of the current <see cref="IClickInstaller"/> object.
		/// </summary>
		public ClickInstallerStatus Status {  get; }
	}
}

namespace PelriRix.Model
{
	/// <summary>
	/// ClickInstaller sets Installing when the installer starts, and Installed only after success
	/// and file deletion. It does not set Error.
	/// </summary>
	public enum ClickInstallerStatus
	{
		NotStarted,
		Installing,
		Installed,
		Error
	}
}
