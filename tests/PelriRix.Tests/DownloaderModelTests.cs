using System;
using System.IO;
using System.Runtime.InteropServices;
using PelriRix.Model;
using PelriRix.Model.Wrappers;
using PelriRix.ViewModels;
using Xunit;

namespace PelriRix.Tests
{
    /// <summary>
    /// The model that MainWindow builds downloads the newest Click named by the software
    /// list (the stand-in in stubs/swls) and runs it silently.
    /// </summary>
    public sealed class DownloaderModelTests : IDisposable
    {
        private const string Click = "IXVEVO Click";
        private readonly string root = Path.Combine(Path.GetTempPath(), "PelriRix.Tests-" + Guid.NewGuid().ToString("N"));
        private readonly string software;
        private readonly MainWindowViewModel viewModel = new();
        private readonly ClickDownloader downloader;
        private readonly DownloaderModel model;

        public DownloaderModelTests()
        {
            software = Path.Combine(root, "software");
            // Mono takes the user's folders from these variables.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "local"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "roaming"));
            AddSoftware("IXVEVO Icc Sync Service", "9.0.0", new byte[] { 1, 2, 3 });

            // As MainWindow builds it.
            downloader = new ClickDownloader(new HttpGetWrapper(), viewModel);
            model = new DownloaderModel(new ClickInstaller(), downloader);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>The file where the model downloads the installer of the given Click version.</summary>
        private static string Downloaded(string version) =>
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp" + @"\" + $"HPClick-Setup-{version}.exe";

        private void AddSoftware(string identifier, string version, byte[] file)
        {
            var folder = Path.Combine(software, identifier, version);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "setup.exe"), file);
        }

        /// <summary>The stand-in installer, grown to 2 MB: the progress counts megabytes to two decimals, so it reaches 100% only for files of a megabyte or more. The older version is larger.</summary>
        private byte[] AddClickVersions()
        {
            var installer = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClickSetup.exe"));
            Array.Resize(ref installer, 2 * 1024 * 1024);
            AddSoftware(Click, "1.9.0", new byte[3 * 1024 * 1024]);
            AddSoftware(Click, "2.0.0", installer);
            return installer;
        }

        [Fact]
        public void DownloadClick_FetchesTheNewestClickAndReportsFullProgress()
        {
            var installer = AddClickVersions();
            using var server = new SoftwareListServer(software);

            Assert.True(model.DownloadClick());

            Assert.Equal(installer, File.ReadAllBytes(Downloaded("2.0.0")));
            Assert.False(File.Exists(Downloaded("1.9.0")));
            Assert.Equal(100, viewModel.CurrentPercentageDownloaded);
        }

        [Fact]
        public void DownloadClick_ThatBreaksOff_FailsWithItsCauseAndClosesTheConnection()
        {
            // The installer's file name is taken by a folder, so the file cannot be written.
            AddClickVersions();
            Directory.CreateDirectory(Downloaded("2.0.0"));
            using (new SoftwareListServer(software))
                Assert.False(model.DownloadClick());
            Assert.StartsWith("Download progress fails: ", downloader.CurrentStatus);
            Assert.False(downloader.IsInProgress);

            // The server stops while the installer is being downloaded.
            Directory.Delete(Downloaded("2.0.0"));
            AddSoftware(Click, "2.1.0", new byte[64 * 1024 * 1024]);
            var server = new SoftwareListServer(software);
            viewModel.PropertyChanged += (_, _) => { server?.Dispose(); server = null; };
            Assert.False(model.DownloadClick());
            server?.Dispose();
            Assert.StartsWith("Download failed. ", downloader.CurrentStatus);
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string link);

        /// <summary>
        /// Downloads the newest Click. On Windows the download path, written with backslashes, names a
        /// file in the download folder. Mono (run without MONO_IOMAP, see PelriRix.Tests.runsettings)
        /// writes, opens and deletes the file by that spelling, but looks for the program to start
        /// with slashes; the link makes the two spellings one file, as on Windows.
        /// </summary>
        private string DownloadToInstall(string version)
        {
            using (new SoftwareListServer(software))
                Assert.True(model.DownloadClick());
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp");
            Directory.CreateDirectory(folder);
            Assert.Equal(0, symlink(Downloaded(version), Path.Combine(folder, $"HPClick-Setup-{version}.exe")));
            return Downloaded(version);
        }

        [Fact]
        public void InstallClick_StartsTheDownloadedInstallerSilentlyAndRemovesIt()
        {
            AddClickVersions();
            var downloaded = DownloadToInstall("2.0.0");

            Assert.True(model.InstallClick());

            var click = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "hpclick");
            Assert.Equal("--silent", File.ReadAllText(Path.Combine(click, "setup-arguments.txt")));
            Assert.Equal(@"{""PreviewStatus"": true}", File.ReadAllText(Path.Combine(click, "previewinfo.json")));
            Assert.False(File.Exists(downloaded));
        }

        [Fact]
        public void InstallClick_OfAnInstallerThatCannotStart_Fails()
        {
            AddSoftware(Click, "2.0.0", new byte[] { 1, 2, 3 });
            DownloadToInstall("2.0.0");

            Assert.False(model.InstallClick());
        }

        [Fact]
        public void DownloadClick_WithNoClickInTheList_Throws()
        {
            using var server = new SoftwareListServer(software);

            Assert.Throws<ArgumentNullException>(() => model.DownloadClick());
        }
    }
}
