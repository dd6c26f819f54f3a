/*
 * Describes one installable component: its configuration properties are kept in XML, and its
 * run-time state flags carry XmlIgnore and raise PropertyChanged on every set so bound views
 * refresh. Subclasses implement RunInstall, RunUninstall and RunUpgrade. They report each step by
 * setting ProcessStatus and then calling LaunchInstallationProcessEvent. StartStatusProcess clears
 * the step flags between steps, and download progress arrives through UpdateSize, which has the
 * shape of UpdateSizeDownloadedCallback.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Xml.Serialization;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;
using Com.Hp.Evraria.Lfp.Ins.Model.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Installation
{
    /// <summary>
    /// A component the wizard installs, uninstalls or upgrades (a driver or an app), as the wizard
    /// shows it and as hplfi.xml keeps it. The run-time states are not serialized.
    /// </summary>
    [Serializable]
    public abstract class InstallConfigurationBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Progress callback taking a percentage; UpdateSize matches it and can be passed wherever
        /// one is expected.
        /// </summary>
        public delegate void UpdateSizeDownloadedCallback(int progressPercentage);

        /// <summary>
        /// Backing fields of the notifying properties below; writing them directly skips
        /// PropertyChanged, so change them through the properties.
        /// </summary>
        private bool isSelected;
        private bool isDownloadInProgress;
        private bool isProcessInProgress;
        private bool isProcessCompleted;
        private bool isReady;
        private bool isFailed;
        private bool isDowngrade;
        private bool isCancelled;
        private int downloadProgress;

        /// <summary>
        /// The field target marks the compiler-generated delegate field, which keeps subscribers
        /// such as views out of binary serialization of the component.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with the component's ProcessStatus at each step of its process.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<InstallationEventArgs> InstallationProcessStatusChanged;

        /// <summary>
        /// Parsed case-insensitively from the configuration's id string by
        /// InstallationComponents.ParseId; ComponentId.Unknown marks an id the enum does not hold.
        /// </summary>
        public ComponentId Id { get; set; }

        public string DisplayName { get; set; }

        public string Model { get; set; }

        public string QueueName { get; set; }

        public string Address { get; set; }

        public string DriverName { get; set; }

        public string FilePath { get; set; }

        public string ExtensionFilePath { get; set; }

        public string InstallerArgs { get; set; }

        public string UninstallString { get; set; }

        public string UninstallCommand { get; set; }

        public bool WaitForExit { get; set; }

        public string OSType { get; set; }

        public string RegistryEntry { get; set; }

        public string RegistryPath { get; set; }

        public HPDesignjetTypeOfRegistryBase RegistryBaseKey { get; set; }

        public bool RegisterInstallation { get; set; }

        /// <summary>
        /// Summed over the selected components and compared with the free disk space before
        /// installing.
        /// </summary>
        public float SizeMB { get; set; }

        public bool IsMandatory { get; set; }

        /// <summary>
        /// Selected drivers run before apps, and ToUpgrade chooses between the driver and the app
        /// version check by this flag.
        /// </summary>
        public bool IsDriver { get; set; }

        public bool IsApp { get; set; }

        public bool IsIcc { get; set; }

        /// <summary>
        /// Unlike the other notifying properties it has no XmlIgnore, so the choice is written
        /// along with the component when the selection is kept.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        /// <summary>
        /// Does not notify; LaunchInstallationProcessEvent reads it when it builds the event args,
        /// so set it before raising the event.
        /// </summary>
        [XmlIgnore]
        public HPDIICheckProcessStatus ProcessStatus { get; set; }

        [XmlIgnore]
        public InstallationManager CurrentInstallationManager { get; set; }

        [XmlIgnore]
        public bool IsDownloadInProgress
        {
            get { return isDownloadInProgress; }
            set { isDownloadInProgress = value; OnPropertyChanged(nameof(IsDownloadInProgress)); }
        }

        [XmlIgnore]
        public bool IsProcessInProgress
        {
            get { return isProcessInProgress; }
            set { isProcessInProgress = value; OnPropertyChanged(nameof(IsProcessInProgress)); }
        }

        [XmlIgnore]
        public bool IsProcessCompleted
        {
            get { return isProcessCompleted; }
            set { isProcessCompleted = value; OnPropertyChanged(nameof(IsProcessCompleted)); }
        }

        [XmlIgnore]
        public bool IsReady
        {
            get { return isReady; }
            set { isReady = value; OnPropertyChanged(nameof(IsReady)); }
        }

        [XmlIgnore]
        public bool IsFailed
        {
            get { return isFailed; }
            set { isFailed = value; OnPropertyChanged(nameof(IsFailed)); }
        }

        [XmlIgnore]
        public bool IsDowngrade
        {
            get { return isDowngrade; }
            set { isDowngrade = value; OnPropertyChanged(nameof(IsDowngrade)); }
        }

        [XmlIgnore]
        public bool IsCancelled
        {
            get { return isCancelled; }
            set { isCancelled = value; OnPropertyChanged(nameof(IsCancelled)); }
        }

        /// <summary>
        /// Plain auto property without notification; IsCancelled records a cancel by the user, and
        /// the summary and exit code treat both as cancelled.
        /// </summary>
        [XmlIgnore]
        public bool IsCanceledByInstallation { get; set; }

        [XmlIgnore]
        public int DownloadProgress
        {
            get { return downloadProgress; }
            // Only UpdateSize writes it.
            private set { downloadProgress = value; OnPropertyChanged(nameof(DownloadProgress)); }
        }

        /// <summary>
        /// isUsbPrinter carries the wizard's connection choice to the subclass.
        /// </summary>
        public abstract HPDIIProcessError RunInstall(bool isUsbPrinter);

        public abstract HPDIIProcessError RunUninstall();

        public abstract HPDIIProcessError RunUpgrade();

        /// <summary>
        /// Clears the states of the previous step before InstallationManager sets the new one.
        /// </summary>
        public void StartStatusProcess()
        {
            // Each reset raises PropertyChanged so bound indicators of the previous step clear;
            // IsFailed and IsCancelled keep their values.
            IsProcessInProgress = false;
            IsProcessCompleted = false;
            IsReady = false;
            IsDowngrade = false;
        }

        /// <summary>
        /// The download progress, in percent; the downloader calls it on the UI thread.
        /// </summary>
        public void UpdateSize(int progressPercentage)
        {
            // No range check; the value goes unchanged to bound views.
            DownloadProgress = progressPercentage;
        }

        protected void LaunchInstallationProcessEvent()
        {
            // The args carry the component itself and the value ProcessStatus holds at this
            // moment; with no subscribers nothing happens.
            InstallationProcessStatusChanged?.Invoke(this, new InstallationEventArgs(this) { Status = ProcessStatus });
        }

        protected void WaitForSpecifiedTime(int seconds)
        {
            // Blocks the calling thread; seconds are converted to milliseconds, so 5 sleeps 5000
            // ms.
            Thread.Sleep(seconds * 1000);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
