/*
 * Installs, upgrades and uninstalls a set of components (drivers, apps and ICC profiles) by
 * calling each component's own RunInstall, RunUpgrade or RunUninstall, then records the outcome in
 * the registry under the installer's Products key. StartInstallation starts app downloads with
 * StartDownload on a background task and polls each component's flags until its download ends; the
 * two share only those component objects, with no lock. Every component's
 * InstallationProcessStatusChanged event goes to OnInstallationProcessStatus, which updates the
 * component's flags and raises ProcessIsCompletedStatusChanged for the view model. The query
 * methods read printer queues, the Uninstall keys and ConfigManager.ConfigData to find installed
 * drivers and apps and to count those with a newer version in the configuration. Static helpers
 * create and prune the installer's registry keys, so that the product key tree is removed once no
 * queues, apps or ICC profiles are left under it.
 */
#define CODE_ANALYSIS

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Installation
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    using Microsoft.Win32;

    using PelriRix.Model;

    using Model.AppSettings;
    using Model.Enumerators;

    using Wrappers;

    using Interfaces;
    using ViewModels;
    using Infrastructure.Services;
    using Infrastructure.Utilities;
    using System.Reflection;

    /// <summary>
    /// Each Start* call subscribes OnInstallationProcessStatus to every component it is given, and
    /// nothing in this class unsubscribes it, so a component passed to two calls has its status
    /// events handled twice. Apart from that event, the instance keeps only the two fields below.
    /// </summary>
    public sealed class InstallationManager
    {
        /// <summary>
        /// Event to inform to viewmodel that the installation process is complete.
        /// </summary>
        public event EventHandler<EventArgs> ProcessIsCompletedStatusChanged;

        /// <summary>
        /// Set on the download task by StartDownload, which builds a fresh DownloaderModel for each
        /// app; after the loop it holds only the last one.
        /// </summary>
        IDownloaderModel _model = null;

        /// <summary>
        /// Overwritten for every printer queue in GetPrintersDriversInstalled, so afterwards it
        /// holds the supported driver id of the last queue read. In the shown code it is used only
        /// as the filter in that loop.
        /// </summary>
        private string queueDriverType = string.Empty;

        /// <summary>
        /// The process of installation.
        /// </summary>
        /// <param name="componentsToInstall">Components selected.</param>
        /// <returns>HPDIIProcessError it is true if all process is OK.</returns>
        public HPDIIProcessError StartInstallation(ICollection<InstallConfigurationBase> componentsToInstall, Enumerators.HPDesignjetTypeOfInstallation typeOfInstallation, bool isUsbPrinter)
        {
            // The value returned: it stays Success unless the input is null or some component's
            // install fails, and a later success never resets it.
            HPDIIProcessError processError = HPDIIProcessError.Success;
            // Carries over between iterations: in a first installation, an app or ICC profile that
            // is skipped because no driver has installed yet keeps the previous component's state
            // here.
            HPDIIProcessError installationState = HPDIIProcessError.Success;
            bool firstIteration = true;

            HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:StartInstallation() ---> Start components to install process.");
            // Becomes true only when a driver installs successfully. Apps and ICC profiles run
            // only after that, so order in the collection matters: for the list app, driver, the
            // app is marked cancelled by installation even if the driver then succeeds.
            bool isPrinterDriverInstalled = false;
            // A null collection returns ErrorInParameters without starting any download. An empty
            // collection returns Success, and the download task it starts has nothing to do.
            if (componentsToInstall == null)
            {
                processError = HPDIIProcessError.ErrorInParameters;
                HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:StartInstallation() ---> Error in parameters.");
            }
            else
            {
                // The download runs on a separate thread while the loop below proceeds, so an app
                // may still be downloading when its turn comes; the apps are marked in progress
                // before the thread starts, and the wait loops below keep the two in step.
                foreach (var app in componentsToInstall.Where(x => x.IsApp))
                {
                    app.IsDownloadInProgress = true;
                }

                // The task is neither awaited nor observed here. If StartDownload throws, the apps
                // it has not finished keep IsDownloadInProgress true without IsFailed, so their
                // wait below runs to the full retry limit.
                Task.Run(() => this.StartDownload(componentsToInstall));

                foreach (var elementToInstall in componentsToInstall)
                {
                    // Subscribing before RunInstall lets status events raised during the install
                    // reach OnInstallationProcessStatus, which sets the flags the wait loop and
                    // the view model read.
                    elementToInstall.InstallationProcessStatusChanged += this.OnInstallationProcessStatus;
                    switch (typeOfInstallation)
                    {
                        case Enumerators.HPDesignjetTypeOfInstallation.FirstInstallation:
                            // Drivers always run; apps and ICC profiles run only after an earlier
                            // driver has succeeded. A component that is none of these three kinds
                            // is never run in a first installation.
                            if ((elementToInstall.IsDriver) || ((elementToInstall.IsApp || elementToInstall.IsIcc) && isPrinterDriverInstalled == true))
                            {
                                //Wait for components downloaded 10'
                                int retries = 0;
                                // Polls every 3 seconds for at most 200 tries, so 200 × 3 s = 600
                                // s, about 10 minutes. It ends early when the download finishes,
                                // is cancelled or fails. This class marks only apps as
                                // downloading, so any other component normally passes straight
                                // through.
                                for (; (elementToInstall.IsDownloadInProgress && !elementToInstall.IsCancelled && !elementToInstall.IsFailed && retries < 200); retries++)
                                {
                                    // Logged at Error level on each try, so one slow download can
                                    // add up to 200 entries to the log.
                                    HPDIntegratedInstallerLogger.Logger.Error("ComponentDownloadedRetries-->The component " + elementToInstall.DisplayName + " is not downloaded in retry: " + retries.ToString());
                                    Thread.Sleep(3000);
                                }

                                // retries reaches 200 only when the limit ended the loop. The
                                // component is then marked failed, but RunInstall below is still
                                // called for it.
                                if (retries == 200)
                                {
                                    elementToInstall.IsFailed = true;
                                }

                                // Its result decides every branch below and stays in
                                // installationState for the next component.
                                installationState = elementToInstall.RunInstall(isUsbPrinter);
                            }

                            // A failed driver goes to the inner else branch: it is not an app or
                            // ICC profile, so its failed state sets processError to
                            // InstallingError.
                            if (elementToInstall.IsDriver && installationState == HPDIIProcessError.Success)
                            {
                                isPrinterDriverInstalled = true;
                            }
                            else
                            {
                                // An app or ICC profile met before any successful driver is
                                // flagged as cancelled by installation, and it does not count as
                                // an error in processError.
                                if ((elementToInstall.IsApp || elementToInstall.IsIcc) && isPrinterDriverInstalled == false)
                                {
                                    elementToInstall.IsCanceledByInstallation = true;
                                }
                                else
                                {
                                    // Reached by a failed driver, or by an app or ICC profile that
                                    // ran after a driver; a failure is recorded, but the loop goes
                                    // on with the next component.
                                    if (installationState != HPDIIProcessError.Success)
                                    {
                                        HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:StartInstallation() ---> The installation of component has failed.");
                                        processError = HPDIIProcessError.InstallingError;
                                    }
                                }
                            }

                            // IsCanceledByInstallation excludes skipped components here, because
                            // installationState may still hold Success from an earlier component.
                            if (installationState == HPDIIProcessError.Success && !elementToInstall.IsCanceledByInstallation)
                            {
                                if (firstIteration)
                                {
                                    firstIteration = false;
                                }

                                // Only apps get registry entries, the protocol launch and the
                                // preview file in a first installation; drivers and ICC profiles
                                // get no registration in this branch, unlike the maintenance
                                // branch, which records drivers.
                                if (elementToInstall.IsApp && isPrinterDriverInstalled)
                                {
                                    // Both helpers look up the same Uninstall subkey by
                                    // DisplayName and overwrite component.RegistryPath and
                                    // RegistryBaseKey with what they find.
                                    RegisterAppUninstallCommand(elementToInstall);
                                    RegisterAppIntegratedInstallation(elementToInstall);
                                    // Blocks this loop for up to about 10 seconds for each
                                    // installed app before the next component starts.
                                    if(WaitForCustomProtocol())
                                    {
                                        // Runs once for each successfully installed app whose
                                        // protocol key was found.
                                        LaunchCustomProtocol();
                                    }
                                    else
                                    {
                                        HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:StartInstallation() ---> Click custom protocol not found.");
                                    }
                                    // Runs whether or not the protocol key was found; it writes
                                    // the preview file only when that file does not exist yet.
                                    DoPreviewStatusCheck();
                                }
                            }

                            break;

                        case Enumerators.HPDesignjetTypeOfInstallation.MaintenanceInstallation:
                            // A maintenance installation does not require a driver first, so it
                            // installs each component in the order given, an app once its download
                            // has ended.
                            for (int retries = 0; elementToInstall.IsDownloadInProgress && !elementToInstall.IsCancelled && !elementToInstall.IsFailed && retries < 200; retries++)
                            {
                                // The same limit of 200 × 3 s as in a first installation, but here
                                // a timeout neither logs each try nor marks the component failed.
                                Thread.Sleep(3000);
                            }

                            // Runs even after a timed-out or failed download; the component's own
                            // result is what decides the outcome.
                            installationState = elementToInstall.RunInstall(isUsbPrinter);

                            // A successful driver has its queue recorded under Queues Installed; a
                            // successful app gets its Uninstall-key entries but no protocol launch
                            // and no preview file. Other kinds get no registration.
                            if (installationState == HPDIIProcessError.Success)
                            {
                                if (elementToInstall.IsDriver)
                                {
                                    RegisterDriversInstalled(elementToInstall);
                                }
                                else if (elementToInstall.IsApp)
                                {
                                    RegisterAppUninstallCommand(elementToInstall);
                                    RegisterAppIntegratedInstallation(elementToInstall);
                                }
                            }
                            else
                            {
                                // A failure does not stop the loop; later components are still
                                // installed.
                                processError = HPDIIProcessError.InstallingError;
                            }

                            break;
                    }
                }
            }

            // The download task can still be running at this point if any wait ended on its retry
            // limit.
            return processError;
        }



        /// <summary>
        /// Only app components are downloaded. A new downloader is built for each app, and _model
        /// keeps only the last one. An app is marked in progress before its download starts so that
        /// StartInstallation waits for it (StartInstallation marks its apps before it calls this);
        /// on failure IsDownloadInProgress stays true and IsFailed is what ends that wait.
        /// </summary>
        public void StartDownload(ICollection<InstallConfigurationBase> componentsToInstall)
        {
            // Runs on the thread pool from StartInstallation and walks the same collection. Apps
            // download one after another in list order, so an app waits for the downloads of every
            // app listed before it.
            foreach (var elementToInstall in componentsToInstall)
            {
                if (elementToInstall.IsApp) // only Click Downloader
                {
                    // A new HTTP wrapper and downloader are built for each app; none is reused.
                    Wrappers.HttpGetWrapper httpGetWrapper = new Wrappers.HttpGetWrapper();
                    ClickDownloader downloader = new ClickDownloader(httpGetWrapper);
                    _model = new DownloaderModel(downloader);
                    // Already true when called from StartInstallation; setting it here keeps the
                    // wait loops working when this method is called on its own.
                    elementToInstall.IsDownloadInProgress = true;
                    // True clears the flag and lets the waiting install go on. False sets
                    // IsFailed, which ends the wait. An exception from DownloadComponent ends this
                    // loop and leaves the remaining apps marked in progress.
                    if (_model.DownloadComponent(elementToInstall))
                    {
                        elementToInstall.IsDownloadInProgress = false;
                    }
                    else
                    {
                        HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:StartDownload() ---> Component download failed.");
                        elementToInstall.IsFailed = true;
                    }
                }
            }
        }



        /// <summary>
        /// Checks up to 6 times with 5 pauses of 2 seconds, about 10 seconds in all. It returns
        /// false when the key is still missing after the last pause.
        /// </summary>
        private bool WaitForCustomProtocol()
        {
            int retries = 5;
            // found is assigned inside the loop condition, so it keeps the result of the last
            // check, and the loop stops without sleeping once a check succeeds.
            bool found;
            // wait a bit for subkey to be fully written
            while (((found = TestCustomProtocol()) == false) && (retries > 0))
            {
                Thread.Sleep(2000);
                retries -= 1;
                // Logged after each pause, so at most 5 times.
                HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:WaitForCustomProtocol() ---> Retrying custom protocol search.");
            }

            return found;
        }

        /// <summary>
        /// Looks up the protocol key under HKEY_CLASSES_ROOT and its "URL Protocol" value. Only an
        /// empty string value counts as valid; a missing key, a missing or non-string value, or any
        /// text gives false.
        /// </summary>
        private bool TestCustomProtocol()
        {
            // OpenSubKey opens the key read-only and returns null when it does not exist; the
            // using block disposes it on every return path.
            using (RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"hppreview"))
            {
                if (key != null)
                {
                    string val = key.GetValue("URL Protocol") as string;
                    if (val != null && val.Equals(string.Empty))
                    {
                        return true;
                    }
                    else
                    {
                         HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:TestCustomProtocol() ---> Custom protocol subkey invalid.");
                    }
                }
                else
                {
                    HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:TestCustomProtocol() ---> Custom protocol subkey null.");
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the protocol URL through the shell, so the handler registered for that scheme
        /// starts with the given argument. Any exception is logged and swallowed, so a failed
        /// launch never changes the install result.
        /// </summary>
        private void LaunchCustomProtocol()
        {
            try
            {
                
                ProcessStartInfo startInfo = new ProcessStartInfo(@"hppreview://--eula");
                // The shell is needed to open a URL rather than an executable path. With
                // UseShellExecute set to true, the .NET Process class ignores CreateNoWindow.
                startInfo.UseShellExecute = true;
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Normal;

                Process process = new Process();
                process.StartInfo = startInfo;
                process.EnableRaisingEvents = true;
                process.Start();
                HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:LaunchCustomProtocol() ---> Custom protocol starting...");
            }
            catch(Exception ex)
            {
                HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:LaunchCustomProtocol() ---> Error launching custom protocol: " + ex.Message);
            }
        }

        /// <summary>
        /// The process of uninstallation.
        /// </summary>
        /// <param name="componentsToUninstall">Components selected.</param>
        /// <returns>HPDIIProcessError it is true if all process is OK.</returns>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "It is used in maintenance viewmodel.")]
        public HPDIIProcessError StartUninstallation(ICollection<InstallConfigurationBase> componentsToUninstall)
        {
            // Holds the result of each component in turn; the final value is decided after the
            // loop.
            HPDIIProcessError processError = HPDIIProcessError.Success;
            bool failedInUninstall = false;

            HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:StartUninstallation() ---> Start components to uninstall process.");

            // A null collection returns ErrorInParameters and leaves the registry untouched.
            if (componentsToUninstall == null)
            {
                processError = HPDIIProcessError.ErrorInParameters;
                HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:StartUninstallation() ---> Error in parameters.");
            }
            else
            {
                try
                {
                    // processError ends up holding only the result of the last component, while a
                    // failure or cancel of any component is remembered in failedInUninstall.
                    foreach (var elementToUninstall in componentsToUninstall)
                    {
                        elementToUninstall.InstallationProcessStatusChanged += this.OnInstallationProcessStatus;
                        // Components are uninstalled in collection order, and the loop goes on
                        // after a failure. An exception from RunUninstall stops the remaining
                        // components, skips the key cleanup and leads to UninstallingError through
                        // the catch below.
                        processError = elementToUninstall.RunUninstall();

                        if (processError != HPDIIProcessError.Success)
                        {
                            failedInUninstall = true;
                        }
                    }

                    // Runs after all components, even when some failed. It deletes the product
                    // keys only if nothing is left under Apps Installed or Queues Installed and
                    // the ICC profiles key is gone.
                    DeleteInstallerRegisterkeys();

                    // Example: results Success, Failed, Success leave processError at Success but
                    // failedInUninstall true, so the method still returns UninstallingError.
                    if (processError == HPDIIProcessError.Success && !failedInUninstall)
                    {
                        HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:StartUninstallation() ---> Uninstalling process has finished successfully.");
                        processError = HPDIIProcessError.Success;
                    }
                    else
                    {
                        HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:StartUninstallation() ---> Uninstalling process has failed.");
                        processError = HPDIIProcessError.UninstallingError;
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, without its stack trace.
                    HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:StartUninstallation() ---> Unistalling process has failed. Exception: " + ex.Message);
                    processError = HPDIIProcessError.UninstallingError;
                }
            }

            return processError;
        }

        /// <summary>
        /// The process of upgrade.
        /// </summary>
        /// <param name="componentsToUpgrade">Components selected.</param>
        /// <returns>HPDIIProcessError it is true if all process is OK.</returns>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "It is used in maintenance viewmodel.")]
        public HPDIIProcessError StartUpgrade(ICollection<InstallConfigurationBase> componentsToUpgrade)
        {
            HPDIIProcessError processError = HPDIIProcessError.Success;
            bool firstIteration = true;

            HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:StartUpgrade() ---> Start components to upgrade process.");

            if (componentsToUpgrade == null)
            {
                processError = HPDIIProcessError.ErrorInParameters;
                HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:StartUpgrade() ---> Error in parameters.");
            }
            else
            {
                // The product key and installer values are written once, on the first successful
                // upgrade; components whose upgrade fails do not trigger it, and make the result an
                // error.
                foreach (var elementToUpgrade in componentsToUpgrade)
                {
                    elementToUpgrade.InstallationProcessStatusChanged += this.OnInstallationProcessStatus;

                    // Each component's upgrade runs in collection order; a failure does not stop
                    // the later ones.
                    if (elementToUpgrade.RunUpgrade() == HPDIIProcessError.Success)
                    {
                        if (firstIteration)
                        {
                            // Writes the product key and the installer name, version and path
                            // entries; later successes skip it.
                            RegisterInstaller();
                            firstIteration = false;
                        }

                        // Called for every successful component, whatever its kind; the helpers do
                        // nothing when it has no uninstall command or RegisterInstallation is
                        // false.
                        RegisterAppUninstallCommand(elementToUpgrade);
                        RegisterAppIntegratedInstallation(elementToUpgrade);
                    }
                    else
                    {
                        // An empty collection returns Success without writing anything.
                        processError = HPDIIProcessError.InstallingError;
                    }
                }
            }

            return processError;
        }

        /// <summary>
        /// Get the print installed and registered in the OS.
        /// </summary>
        /// <returns>Print installed and registered in the OS.</returns>
        public ICollection<string> GetPrintersDriversInstalled()
        {
            // Holds the "Printer Driver" name of each queue whose driver is supported for this OS
            // in the configuration. The list can contain the same name more than once when several
            // queues share one driver.
            ICollection<string> printersDriverResult = new Collection<string>();
            HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:GetPrintersDriversInstalled()  ---> BEGIN");

            string keySearch = @"SYSTEM\CurrentControlSet\Control\Print\Printers";
            
            // A null key is treated as no queues registered, and an empty list is returned.
            RegistryKey printKey = HPDesignjetModifyRegistry.GetKeyRegister(keySearch, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine);

            if (printKey != null)
            {
                string[] printerKeysName = printKey.GetSubKeyNames();

                foreach (var printerKeyName in printerKeysName)
                {
                    string regKeyFullPath = keySearch + "\\" + printerKeyName;
                    // The value is read through the 32-bit registry view. A queue without the
                    // value gives an empty name, which is then looked up like any other.
                    string regValueDriver = (HPDesignjetModifyRegistry.ExistRegisterEntry("Printer Driver", regKeyFullPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine)) ? HPDesignjetModifyRegistry.ReadRegisterEntry("Printer Driver", regKeyFullPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, RegistryView.Registry32).ToString() : string.Empty;
                    // GetInfoRequired returns the supported driver id, empty when none matches or
                    // null after an error; IsNullOrEmpty drops the queue in both cases.
                    queueDriverType = GetInfoRequired(regValueDriver, HPDIIMaintenanceComponentsToInstall.Drivers);

                    if (!string.IsNullOrEmpty(queueDriverType))
                    {
                        printersDriverResult.Add(regValueDriver);
                    }
                }

                // Closed after the loop; an exception inside the loop leaves the key to the
                // garbage collector.
                printKey.Close();

            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:GetPrintersDriversInstalled()  ---> There is none driver installed and registered.");
            }

            HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:GetPrintersDriversInstalled()  ---> END");

            return printersDriverResult;
        }

        /// <summary>
        /// Get the apps Ids from the previous installation.
        /// </summary>
        /// <returns>The apps Ids previously installed.</returns>
        public ICollection<string> GetAppsIdsToInstall()
        {
            // The ids are those of every app listed in the configuration data, in that order;
            // nothing here checks what is installed.
            ICollection<string> appIdResult = new Collection<string>();
            HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:GetAppsIdsToInstall()  ---> BEGIN");
            
            foreach (var app in ConfigManager.ConfigData.AppList)
            {
                appIdResult.Add(app.Id);
            }

            HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:GetAppsIdsToInstall()  ---> END");

            return appIdResult;
        }

        /// <summary>
        /// Process of taking which components are intended to upgrade and count how many of those component will be upgraded.
        /// </summary>
        /// <returns>The number of components to upgrade.</returns>
        public int CountComponentsToUpgrade()
        {
            // Counts each driver queue and each configured app whose installed version is older
            // than the configuration's version, as decided by IsNewVersionAvailable.
            int componentCountUpgraded = 0;

            // Drivers
            ICollection<string> printersDriversRegisteredInOS = GetPrintersDriversInstalled();

            // Driver names come from GetPrintersDriversInstalled, so a driver shared by two queues
            // is checked and counted twice.
            foreach (var driverInQueue in printersDriversRegisteredInOS)
            {
                string driverId = GetInfoRequired(driverInQueue, HPDIIMaintenanceComponentsToInstall.Drivers);

                if (!string.IsNullOrEmpty(driverId))
                {
                    OsIdDriver driverToInstall = SelectAnyDriverIdFromConfigFile(driverId);
                    RegistryView registryView = RegistryView.Registry32;
                    string archName = string.Empty;
                    // The same supported driver id as driverId, computed again; "PDF" or "PCL3V4"
                    // select the Version-4 driver key and any other id selects Version-3.
                    string queueArchitectureType = GetInfoRequired(driverInQueue, HPDIIMaintenanceComponentsToInstall.Drivers);
                    string regVersionKeyPath = string.Empty;

                    // When the configuration has no entry for this OS, the path stays empty and
                    // the view stays 32-bit, so the version lookup below runs with an empty path.
                    if (driverToInstall != null)
                    {
                        registryView = string.Equals(ArchitectureOS.ArchitectureValue, "x64", StringComparison.OrdinalIgnoreCase) ? RegistryView.Registry64 : RegistryView.Registry32;
                        archName = (string.Equals(ArchitectureOS.ArchitectureValue, "x64", StringComparison.OrdinalIgnoreCase) ? "Windows x64" : "Windows NT x86");
                        // Example: id "PDF" on x64 gives
                        // SYSTEM\CurrentControlSet\Control\Print\Environments\Windows
                        // x64\Drivers\Version-4\ followed by the driver name.
                        regVersionKeyPath = (queueArchitectureType.Equals("PDF", StringComparison.OrdinalIgnoreCase) || queueArchitectureType.Equals("PCL3V4", StringComparison.OrdinalIgnoreCase)) ? "SYSTEM\\CurrentControlSet\\Control\\Print\\Environments\\" + archName + "\\Drivers\\Version-4\\" + driverInQueue : "SYSTEM\\CurrentControlSet\\Control\\Print\\Environments\\" + archName + "\\Drivers\\Version-3\\" + driverInQueue;
                    }

                    // A missing DriverVersion value gives an empty string, which is passed on to
                    // IsNewVersionAvailable as the installed version.
                    string regDriverVersion = (HPDesignjetModifyRegistry.ExistRegisterEntry("DriverVersion", regVersionKeyPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, registryView)) ? HPDesignjetModifyRegistry.ReadRegisterEntry("DriverVersion", regVersionKeyPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, registryView).ToString() : string.Empty;
                    // Takes the driver name, not its id; GetVersionFromConfigFile maps the name to
                    // the id again.
                    string versionFromFile = GetVersionFromConfigFile(ElementType.Driver, driverInQueue);

                    if (HPDesignjetVersion.IsNewVersionAvailable(regDriverVersion, versionFromFile))
                    {
                        componentCountUpgraded = componentCountUpgraded + 1;
                    }
                }
            }

            // Apps
            ICollection<string> appsIdsToInstall = GetAppsIdsToInstall();
            foreach (var appId in appsIdsToInstall)
            {
                // Apps with no configuration entry for this architecture or "All" give null and
                // are not counted.
                OsIdApp appToRunInstall = SelectAnyAppIdFromConfigFile(appId);

                if (appToRunInstall != null)
                {

                    // Only an app whose OSType is "x64" is searched in the 64-bit view; an "All"
                    // entry is searched in the 32-bit view.
                    RegistryView appArchitecture = string.Equals(appToRunInstall.OSType, "x64", StringComparison.OrdinalIgnoreCase) ? RegistryView.Registry64 : RegistryView.Registry32;
                    HPDesignjetTypeOfRegistryBase regAppBase = HPDesignjetTypeOfRegistryBase.HKeyLocalMachine;
                    // Finds the Uninstall subkey whose DisplayName equals the app's RegistryEntry,
                    // and returns through regAppBase the hive it was found in.
                    string regAppVersionKeyPath = HPDesignjetModifyRegistry.SearchRegistryEntryInAllSubkeys(@"DisplayName", appToRunInstall.RegistryEntry, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", appArchitecture, out regAppBase);
                    string regAppVersionValue = HPDesignjetVersion.GetVersionFromRegistry("DisplayVersion", regAppVersionKeyPath, regAppBase, appArchitecture);
                    string versionFromFile = GetVersionFromConfigFile(ElementType.App, appId);

                    if (HPDesignjetVersion.IsNewVersionAvailable(regAppVersionValue, versionFromFile))
                    {
                        componentCountUpgraded = componentCountUpgraded + 1;
                    }
                }
            }

            return componentCountUpgraded;
        }

        /// <summary>
        /// Together these build the preview file path under the roaming application data folder in
        /// DoPreviewStatusCheck.
        /// </summary>
        private const string HPCLICKAPPDATAFOLDER = "hpclick";
        private const string PREVIEWINFOFILE = "previewinfo.json";
        /// <summary>
        /// Windows 6.2 and later give "Win8/10", anything older gives "Win7". Example: version 10.0
        /// has Major &gt; 6, so "Win8/10"; version 6.1 gives "Win7". GetInfoRequired compares this
        /// text with the SKU OS_Name entries.
        /// </summary>
        internal static string OsName
        {
            get {
                string result = "Win7";
                if (Environment.OSVersion.Version.Major > 6 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2))
                {
                    result = "Win8/10";
                } 
                return result;
            }
        }

        /// <summary>
        /// Gets the id of the supported driver whose name matches the given component id.
        /// </summary>
        /// <param name="componentId">Driver name to look up.</param>
        /// <param name="typeOfComponent">Type of the component.</param>
        /// <returns>The supported driver id, empty if none matches or null on error.</returns>
        public static string GetInfoRequired(string componentId, HPDIIMaintenanceComponentsToInstall typeOfComponent)
        {
            // Only the Drivers type is looked up; any other type returns an empty string.
            string driverId = string.Empty;
            try
            {

                if (typeOfComponent == HPDIIMaintenanceComponentsToInstall.Drivers)
                {
                    RefSupportedDriver refSupportedDriver = new RefSupportedDriver();
                    
                    foreach (var sku in ConfigManager.ConfigData.SKUConfigurationList)
                    {
                        // SKUs are checked in configuration order, and the first one whose entry
                        // for this OS lists a driver with a matching name wins; the IsNullOrEmpty
                        // test skips the rest.
                        if (string.IsNullOrEmpty(driverId))
                        {
                            // The ?. operator gives null for an SKU with no entry for this OS. A
                            // null driver list or a null DriverName throws, and the catch below
                            // turns that into a null result.
                            refSupportedDriver = sku.SkuOSList.FirstOrDefault((x) => string.Equals(x.OS_Name, OsName, StringComparison.OrdinalIgnoreCase))
                            ?.RefSupportedDriverList.FirstOrDefault((x) => x.DriverName.Equals(componentId, StringComparison.OrdinalIgnoreCase));

                            if (refSupportedDriver != null)
                            {
                                driverId = refSupportedDriver.IdRefSupportedDriver;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:GetInfoRequired() ---> The object is null." + ex.Message);
                // Null marks an error, while an empty string means no match; the callers shown use
                // IsNullOrEmpty and treat both alike.
                driverId = null;
            }

            return driverId;
        }

        /// <summary>
        /// Reads the version of installation file of each component in printer queues
        /// </summary>
        /// <returns>The version found in the configuration file.</returns>
        public string GetVersionFromConfigFile(ElementType elementType, string id)
        {
            // For drivers, id is a driver name that is first mapped to its supported id; for apps,
            // it is the app id itself. The result is empty when nothing is found.
            string versionFound = string.Empty;

            if (elementType == ElementType.Driver)
            {
                // When the name maps to empty or null, Single in SelectAnyDriverIdFromConfigFile
                // finds no match, and the null it returns leaves the version empty.
                OsIdDriver driverToInstall = SelectAnyDriverIdFromConfigFile(GetInfoRequired(id, HPDIIMaintenanceComponentsToInstall.Drivers));
                if (driverToInstall != null)
                {
                    versionFound = driverToInstall.VersionNumber;
                }
            }
            else
            {
                OsIdApp appToInstall = SelectAnyAppIdFromConfigFile(id);
                if (appToInstall != null)
                {
                    versionFound = appToInstall.VersionNumber;
                }
            }

            return versionFound;
        }

        public OsIdApp SelectAnyAppIdFromConfigFile(string appId)
        {
            OsIdApp appToInstall = null;

            // Existence is tested with an exact-case comparison and selection ignores case, so the
            // id has to match exactly to be found. Two configured ids that differ only in case
            // make Single throw.
            if (ConfigManager.ConfigData.AppList.Exists((x) => x.Id == appId))
            {
                  App app = ConfigManager.ConfigData.AppList.Single((x) => string.Equals(x.Id, appId, StringComparison.OrdinalIgnoreCase));

                  // The first OS entry in list order that is for this architecture or for "All" is
                  // taken. The Exists test is case-sensitive, while First ignores case.
                  if (app.OSList.Exists(x => x.OSType == ArchitectureOS.ArchitectureValue || x.OSType == "All"))
                  {
                      appToInstall = app.OSList.First((x) => string.Equals(x.OSType, ArchitectureOS.ArchitectureValue, StringComparison.OrdinalIgnoreCase) || string.Equals(x.OSType, "All", StringComparison.OrdinalIgnoreCase));
                  }
            }

            return appToInstall;
        }

        /// <summary>
        /// Get the architecture path name depend of Operative System bit mode for the print.
        /// </summary>
        /// <param name="regQueueDriverType">Queue driver type.</param>
        /// <param name="driverName">Driver name.</param>
        /// <returns>Registry key path printer driver.</returns>
        public string GetRegistryDriverPath(string regQueueDriverType, string driverName)
        {
            // Returns an empty path when the driver type is null or empty. Example: "PCL3V4" on a
            // 64-bit OS gives ...\Environments\Windows x64\Drivers\Version-4\ followed by the
            // driver name.
            string path = string.Empty;

            HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:GetRegistryDriverPath()  ---> BEGIN");

            if (!string.IsNullOrEmpty(regQueueDriverType))
            {
                if (regQueueDriverType.Equals("PCL3V4", StringComparison.OrdinalIgnoreCase) || regQueueDriverType.Equals("PDF", StringComparison.OrdinalIgnoreCase))
                {
                    path = "SYSTEM\\CurrentControlSet\\Control\\Print\\Environments\\" + this.GetArchitectureFolderForDriver() + "\\Drivers\\Version-4\\" + driverName;
                }
                else
                {
                    path = "SYSTEM\\CurrentControlSet\\Control\\Print\\Environments\\" + this.GetArchitectureFolderForDriver() + "\\Drivers\\Version-3\\" + driverName;
                }
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:GetRegistryDriverPath()  ---> Error: The argument received is null or empty.");
            }

            HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:GetRegistryDriverPath()  ---> END");

            return path;
        }

        /// <summary>
        /// Get the architecture folder depending of Operative System bit mode for the app.
        /// </summary>
        /// <returns>Folder name for the architecture.</returns>
        public string GetArchitectureFolderForDriver()
        {
            // These are the Print\Environments subkey names under which Windows keeps drivers for
            // each architecture.
            string archFolder = string.Empty;

            if (ArchitectureOS.Is64Architecture())
            {
                archFolder = "Windows x64";
            }
            else
            {
                archFolder = "Windows NT x86";
            }

            return archFolder;
        }

        /// <summary>
        /// Prunes the tree from the bottom up, each level only when empty. The product key goes
        /// when Apps Installed and Queues Installed have no subkeys and the ICC profiles key does
        /// not exist; then the installer key; then the vendor key. Each level is checked after the
        /// one below it may have been removed.
        /// </summary>
        private static void DeleteInstallerRegisterkeys()
        {
            string regKeyAppsInstalledPath = "SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products\\" + ConfigManager.ConfigData.Product + "\\Apps Installed";
            string regKeyQueuesInstalledPath = "SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products\\" + ConfigManager.ConfigData.Product + "\\Queues Installed";
            string regKeyIccProfilesInstalledPath = "SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products\\" + ConfigManager.ConfigData.Product + "\\Icc Profiles Installed";

            if (HPDesignjetModifyRegistry.CountRegistrySonKeys(regKeyAppsInstalledPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine) == 0 && HPDesignjetModifyRegistry.CountRegistrySonKeys(regKeyQueuesInstalledPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine) == 0 && !HPDesignjetModifyRegistry.ExistKeyRegister(regKeyIccProfilesInstalledPath, RegistryView.Registry32, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine))
            {
                if (HPDesignjetModifyRegistry.DeleteKeyTreeRegister(ConfigManager.ConfigData.Product, "SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products", HPDesignjetTypeOfRegistryBase.HKeyLocalMachine))
                {
                    HPDIntegratedInstallerLogger.Logger.Info("WizardMaintenanceInstallationVM:DeleteInstallerRegisterkeys() ---> Key: " + ConfigManager.ConfigData.Product + " deleted in key Path: SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products --> Sucessfully");
                }
                else
                {
                    HPDIntegratedInstallerLogger.Logger.Error("WizardMaintenanceInstallationVM:DeleteInstallerRegisterkeys()  ---> ERROR Deleting Key " + ConfigManager.ConfigData.Product + " in key Path: SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products");
                }
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Info("WizardMaintenanceInstallationVM:DeleteInstallerRegisterkeys()  ---> Key register " + ConfigManager.ConfigData.Product + " in key Path: SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products has not been erased because exist subkeys for Queues, Apps or Icc Profiles.");
            }

            // A count of 1 means Products is the only subkey left under the installer key, so
            // deleting the whole tree removes nothing else.
            if (HPDesignjetModifyRegistry.CountRegistrySonKeys(@"SOFTWARE\IXVEVO\IXVEVO Large Format Installer\Products", HPDesignjetTypeOfRegistryBase.HKeyLocalMachine) == 0 && HPDesignjetModifyRegistry.CountRegistrySonKeys(@"SOFTWARE\IXVEVO\IXVEVO Large Format Installer", HPDesignjetTypeOfRegistryBase.HKeyLocalMachine) == 1)
            {
                if (HPDesignjetModifyRegistry.DeleteKeyTreeRegister("IXVEVO Large Format Installer", @"SOFTWARE\IXVEVO", HPDesignjetTypeOfRegistryBase.HKeyLocalMachine))
                {
                    HPDIntegratedInstallerLogger.Logger.Info("WizardMaintenanceInstallationVM:DeleteInstallerRegisterkeys() ---> Key: IXVEVO Large Format Installer deleted in key Path: SOFTWARE\\IXVEVO --> Sucessfully");
                }
                else
                {
                    HPDIntegratedInstallerLogger.Logger.Error("WizardMaintenanceInstallationVM:DeleteInstallerRegisterkeys()  ---> ERROR Deleting Key IXVEVO Large Format Installer in key Path: SOFTWARE\\IXVEVO");
                }
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Info("WizardMaintenanceInstallationVM:DeleteInstallerRegisterkeys()  ---> Key register IXVEVO Large Format Installer in key Path: SOFTWARE\\IXVEVO has not been erased because some installer product installed exist.");
            }

            if (HPDesignjetModifyRegistry.CountRegistrySonKeys(@"SOFTWARE\IXVEVO", HPDesignjetTypeOfRegistryBase.HKeyLocalMachine) == 0)
            {
                if (HPDesignjetModifyRegistry.DeleteKeyTreeRegister("IXVEVO", "SOFTWARE", HPDesignjetTypeOfRegistryBase.HKeyLocalMachine))
                {
                    HPDIntegratedInstallerLogger.Logger.Info("WizardMaintenanceInstallationVM:DeleteInstallerRegisterkeys() ---> Key: IXVEVO deleted in key Path: SOFTWARE --> Sucessfully");
                }
                else
                {
                    HPDIntegratedInstallerLogger.Logger.Error("WizardMaintenanceInstallationVM:DeleteInstallerRegisterkeys()  ---> ERROR Deleting Key IXVEVO in key Path: SOFTWARE");
                }
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Info("WizardMaintenanceInstallationVM:DeleteInstallerRegisterkeys()  ---> Key register IXVEVO in key Path: SOFTWARE has not been erased because some installer product installed exist.");
            }
        }

        /// <summary>
        /// Creates a subkey named after the queue under Queues Installed and writes the queue's
        /// name, address, driver, model and driver type into it. Each write is logged, and a failed
        /// write does not stop the later ones.
        /// </summary>
        private static void RegisterDriversInstalled(InstallConfigurationBase component)
        {
            bool registered = false;

            string regQueuesInstalledPath = "SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products\\" + ConfigManager.ConfigData.Product + "\\Queues Installed";

            if (component != null)
            {
                if (component.IsDriver)
                {
                    // When this key cannot be created, none of the values below is written.
                    registered = HPDesignjetModifyRegistry.CreateKeyRegister(component.QueueName, regQueuesInstalledPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine);

                    if (registered)
                    {
                        HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterDriversInstalled() ---> Key Queues Installed in key Path: " + regQueuesInstalledPath + " --> Created Sucessfully");

                        // If the creation of Drivers register key is OK, then should be create next keys elements in Queue register key
                        string regQueuePath = regQueuesInstalledPath + "\\" + component.QueueName;

                        registered = HPDesignjetModifyRegistry.CreateRegisterEntry("Installed Queue Name", component.QueueName, regQueuePath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, RegistryValueKind.Unknown);

                        if (registered)
                        {
                            HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterDriversInstalled() ---> Entry Installed Queue Name in " + regQueuePath + " --> Created Sucessfully");
                        }
                        else
                        {
                            HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterDriversInstalled() ---> ERROR Creating entry Installed Queue Name in " + regQueuePath);
                        }

                        registered = HPDesignjetModifyRegistry.CreateRegisterEntry("Installed Queue Address", component.Address, regQueuePath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, RegistryValueKind.Unknown);

                        if (registered)
                        {
                            HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterDriversInstalled() ---> Entry Installed Queue Address in " + regQueuePath + " --> Created Sucessfully");
                        }
                        else
                        {
                            HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterDriversInstalled() ---> ERROR Creating entry Installed Queue Address in " + regQueuePath);
                        }

                        registered = HPDesignjetModifyRegistry.CreateRegisterEntry("Installed Queue Driver", component.DriverName, regQueuePath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, RegistryValueKind.Unknown);

                        if (registered)
                        {
                            HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterDriversInstalled() ---> Entry Installed Queue Driver in " + regQueuePath + " --> Created Sucessfully");
                        }
                        else
                        {
                            HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterDriversInstalled() ---> ERROR Creating entry Installed Queue Driver in " + regQueuePath);
                        }

                        // Skips the SKU entry when the model is null or empty.
                        if (component.Model != null && !(string.Compare(component.Model, string.Empty, StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            registered = HPDesignjetModifyRegistry.CreateRegisterEntry("Installed SKU Name", component.Model, regQueuePath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, RegistryValueKind.Unknown);
                        }
                        else
                        {
                            HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterDriversInstalled() ---> There is not Internet Conexion. SelectedPrinter is null.");
                        }

                        // When no model was written, registered still holds the Installed Queue
                        // Driver result, and this log reports that result.
                        if (registered)
                        {
                            HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterDriversInstalled() ---> Entry Installed SKU Name in " + regQueuePath + " --> Created Sucessfully");
                        }
                        else
                        {
                            HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterDriversInstalled() ---> ERROR Creating entry Installed SKU Name in " + regQueuePath);
                        }

                        // The component's Id is stored as its text form.
                        registered = HPDesignjetModifyRegistry.CreateRegisterEntry("Installed Queue Driver Type", component.Id.ToString(), regQueuePath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, RegistryValueKind.Unknown);

                        if (registered)
                        {
                            HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterDriversInstalled() ---> Entry Installed Queue Driver Type in " + regQueuePath + " --> Created Sucessfully");
                        }
                        else
                        {
                            HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterDriversInstalled() ---> ERROR Creating entry Installed Queue Driver Type in " + regQueuePath);
                        }
                    }
                    else
                    {
                        HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterDriversInstalled() ---> ERROR Creating Key Queues Installed in key Path: " + regQueuesInstalledPath);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the app's uninstall command, with a leading folder token expanded, as
        /// QuietUninstallString into the app's own Uninstall subkey. Nothing is written when the
        /// command is empty.
        /// </summary>
        private static void RegisterAppUninstallCommand(InstallConfigurationBase component)
        {
            if (component != null)
            {
                if (!string.IsNullOrEmpty(component.UninstallCommand))
                {
                    // The view follows the app's OSType, so only "x64" apps are searched in the
                    // 64-bit view.
                    var architectureView = string.Equals(component.OSType, "x64", StringComparison.OrdinalIgnoreCase) ? RegistryView.Registry64 : RegistryView.Registry32;
                    HPDesignjetTypeOfRegistryBase registryBase = HPDesignjetTypeOfRegistryBase.HKeyLocalMachine;
                    // Uses the view so that %PROGRAMFILES% for a 32-bit app on a 64-bit OS
                    // resolves to the x86 Program Files folder.
                    string uninstallCommand = ParseSpecialFolder(component.UninstallCommand, architectureView);
                    // Overwrites the component's RegistryPath and base key with the subkey found
                    // by DisplayName; RegisterAppIntegratedInstallation repeats the same search.
                    component.RegistryPath = HPDesignjetModifyRegistry.SearchRegistryEntryInAllSubkeys(@"DisplayName", component.RegistryEntry, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", architectureView, out registryBase);
                    component.RegistryBaseKey = registryBase;

                    if (HPDesignjetModifyRegistry.CreateRegisterEntry("QuietUninstallString", uninstallCommand, component.RegistryPath, component.RegistryBaseKey, RegistryValueKind.Unknown))
                    {
                        HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterAppInstalled() ---> Entry QuietUninstallString in " + component.RegistryPath + " --> Created Sucessfully");
                    }
                    else
                    {
                        HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterAppInstalled() ---> ERROR Creating entry QuietUninstallString in " + component.RegistryPath);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the app's Uninstall subkey with InstallerType "Integrated", only when the
        /// component asks for it through RegisterInstallation.
        /// </summary>
        private static void RegisterAppIntegratedInstallation(InstallConfigurationBase component)
        {
            if (component != null)
            {
                if (component.RegisterInstallation)
                {
                    var architectureView = string.Equals(component.OSType, "x64", StringComparison.OrdinalIgnoreCase) ? RegistryView.Registry64 : RegistryView.Registry32;
                    HPDesignjetTypeOfRegistryBase registryBase = HPDesignjetTypeOfRegistryBase.HKeyLocalMachine;
                    string installerType = "Integrated";
                    component.RegistryPath = HPDesignjetModifyRegistry.SearchRegistryEntryInAllSubkeys(@"DisplayName", component.RegistryEntry, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", architectureView, out registryBase);
                    component.RegistryBaseKey = registryBase;

                    if (HPDesignjetModifyRegistry.CreateRegisterEntry("InstallerType", installerType, component.RegistryPath, component.RegistryBaseKey, RegistryValueKind.Unknown))
                    {
                        HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterAppInstalled() ---> Entry InstallerType in " + component.RegistryPath + " --> Created Sucessfully");
                    }
                    else
                    {
                        HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterAppInstalled() ---> ERROR Creating entry InstallerType in " + component.RegistryPath);
                    }
                }
            }
        }

        /// <summary>
        /// Only a leading token from % to % is handled. Because .* is greedy, the token runs to the
        /// last % in the string. An unknown token is kept as its upper-case text. A command with no
        /// leading token is returned unchanged.
        /// </summary>
        private static string ParseSpecialFolder(string uninstallCommand, RegistryView registryView)
        {
            string result = uninstallCommand;
            string pathFound = string.Empty;
            // Example: "%APPDATA%\a%b" matches "%APPDATA%\a%", which uppercases to "%APPDATA%\A%",
            // an unknown token, so the result is "%APPDATA%\A%b". "%appdata%\x.exe" becomes the
            // roaming folder followed by \x.exe.
            string regexPattern = @"^%.*%";

            if (Regex.IsMatch(uninstallCommand, regexPattern))
            {
                string folderFound = Regex.Match(uninstallCommand, regexPattern).Value.ToUpper(CultureInfo.InvariantCulture);

                switch (folderFound)
                {
                    case @"%APPDATA%":
                        pathFound = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        break;
                    case @"%LOCALAPPDATA%":
                        pathFound = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        break;
                    case @"%PROGRAMDATA%":
                        pathFound = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        break;
                    case @"%PROGRAMFILES%":
                        // A 32-bit view on a 64-bit OS gives the x86 Program Files folder;
                        // otherwise the process's ProgramFiles folder is used.
                        pathFound = Environment.Is64BitOperatingSystem && registryView == RegistryView.Registry32 ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                        break;
                    default:
                        pathFound = folderFound;
                        break;
                }

                result = Regex.Replace(uninstallCommand, regexPattern, pathFound);
            }

            return result;
        }

        /// <summary>
        /// Creates the product key under Products and writes the installer's title, version and
        /// entry-assembly path into it. The entry writes are attempted even when creating the key
        /// failed.
        /// </summary>
        private static void RegisterInstaller()
        {
            string regProductKeyPath = "SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products";
            string regProductPath = "SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products\\" + ConfigManager.ConfigData.Product;
            string installerName = ConfigManager.ConfigData.Title;
            string installerVersion = ConfigManager.ConfigData.Version;
            string installerPath = Assembly.GetEntryAssembly().Location;

            if (HPDesignjetModifyRegistry.CreateKeyRegister(ConfigManager.ConfigData.Product, regProductKeyPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine))
            {
                HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterInstaller() ---> Key " + ConfigManager.ConfigData.Product + " in key Path: SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products --> Created Sucessfully");
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterInstaller() ---> ERROR Creating Key " + ConfigManager.ConfigData.Product + " in key Path: SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products");
            }

            if (HPDesignjetModifyRegistry.CreateRegisterEntry("Installer Name", installerName, regProductPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, RegistryValueKind.Unknown))
            {
                HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterInstaller() ---> Entry Installer Name in " + regProductPath + " --> Created Sucessfully");
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterInstaller() ---> ERROR Creating entry Installer Name in " + regProductPath);
            }

            if (HPDesignjetModifyRegistry.CreateRegisterEntry("Installer Version", installerVersion, regProductPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, RegistryValueKind.Unknown))
            {
                HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterInstaller() ---> Entry Installer Version in " + regProductPath + " --> Created Sucessfully");
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterInstaller() ---> ERROR Creating entry Installer Version in " + regProductPath);
            }

            if (HPDesignjetModifyRegistry.CreateRegisterEntry("Installer Path", installerPath, regProductPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, RegistryValueKind.Unknown))
            {
                HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterInstaller() ---> Entry Installer Path in " + regProductPath + " --> Created Sucessfully");
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterInstaller() ---> ERROR Creating entry Installer Path in " + regProductPath);
            }
        }


        /// <summary>
        /// Returns the configured OS entry for this architecture or "All" for the given driver id,
        /// or null. Single throws InvalidOperationException both when no driver matches and when
        /// more than one does, so the first catch handles both cases.
        /// </summary>
        public static OsIdDriver SelectAnyDriverIdFromConfigFile(string driverId)
        {
            OsIdDriver osDriver = null;

            try
            {
                var driverFromConfig = ConfigManager.ConfigData.DriverList.Single(x => string.Equals(x.Id, driverId, StringComparison.OrdinalIgnoreCase));

                if (driverFromConfig != null && driverFromConfig.OSList.Count > 0)
                {
                    // A driver with one entry for this exact architecture and another for "All"
                    // also makes Single throw, and null is returned.
                    osDriver = driverFromConfig.OSList.Single((x) => string.Equals(x.OSType, ArchitectureOS.ArchitectureValue, StringComparison.OrdinalIgnoreCase) || string.Equals(x.OSType, "All", StringComparison.OrdinalIgnoreCase));
                }
            }
            catch (InvalidOperationException)
            {
                HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:SelectAnyDriverIdFromConfigFile()  ---> This collection is empty.");
            }
            catch (Exception)
            {
                HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:SelectAnyDriverIdFromConfigFile()  ---> We found more than one record matching the criteria.");
            }

            return osDriver;
        }

        /// <summary>
        /// For Queues Installed or Apps Installed under the product key, deletes each recorded
        /// entry whose target is gone. A queue's target is its key under Print\Printers, and an
        /// app's target is the path stored in its "App Registry Path" value. Any entry whose name
        /// contains "ICC" is always deleted.
        /// </summary>
        public static void RegistryCleaner(string keyPath)
        {
            RegistryKey registryKey = null;
            try
            {
                if (!string.IsNullOrEmpty(keyPath))
                {
                    string keySearch = "SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products\\" + ConfigManager.ConfigData.Product + "\\" + keyPath;
                    registryKey = HPDesignjetModifyRegistry.GetKeyRegister(keySearch, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine);

                    if (registryKey != null)
                    {
                        HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:RegisterUpdater() ---> Checking " + keyPath);
                        string[] appOrQueueInstalled = registryKey.GetSubKeyNames();
                        foreach (var key in appOrQueueInstalled)
                        {
                            bool wasUninstalled = false;
                            // The target keys are checked in the 64-bit view on a 64-bit OS and in
                            // the 32-bit view otherwise.
                            RegistryView architectureView = ArchitectureOS.Is64Architecture() ? RegistryView.Registry64 : RegistryView.Registry32;

                            wasUninstalled = key.ToUpperInvariant().Contains("ICC");

                            if (!wasUninstalled)
                            {
                                string regKeyFullPath = keySearch + "\\" + key;
                                string regKeyValue = string.Empty;

                                if (HPDesignjetModifyRegistry.ExistKeyRegister(regKeyFullPath, RegistryView.Default, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine))
                                {
                                    switch (keyPath)
                                    {
                                        case "Queues Installed":
                                            regKeyValue = "SYSTEM\\CurrentControlSet\\Control\\Print\\Printers\\" + key;
                                            break;
                                        case "Apps Installed":
                                            // Read through the 32-bit view. An exception here goes
                                            // to the outer catch and ends the whole loop.
                                            regKeyValue = HPDesignjetModifyRegistry.ReadRegisterEntry("App Registry Path", regKeyFullPath, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, RegistryView.Registry32).ToString();
                                            break;
                                        default:
                                            HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:RegisterUpdater() ---> Unexpected key path: " + keyPath);
                                            break;
                                    }
                                }

                                // An empty target, for example from any other key path, means the
                                // entry is kept. A target that no longer exists means it is
                                // deleted.
                                wasUninstalled = !string.IsNullOrEmpty(regKeyValue) && !HPDesignjetModifyRegistry.ExistKeyRegister(regKeyValue, architectureView, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine);
                            }

                            if (wasUninstalled)
                            {
                                if (HPDesignjetModifyRegistry.DeleteKeyTreeRegister(key, keySearch, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine))
                                {
                                    HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:RegisterUpdater() ---> Key: " + key + " deleted in key Path: " + keySearch + " --> Sucessfully");
                                }
                                else
                                {
                                    HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:RegisterUpdater() ---> ERROR Deleting Key " + key + " in key Path: " + keySearch);
                                }
                            }
                        }

                        HPDIntegratedInstallerLogger.Logger.Info("InstallationManager:RegisterUpdater() ---> END");
                    }
                }
                else
                {
                    HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:RegisterUpdater() ---> The key path is null or empty.");
                }
            }
            catch (Exception ex)
            {
                HPDIntegratedInstallerLogger.Logger.Error("InstallationManager:RegisterUpdater() ---> An exception occurred while removing the key.");
                HPDIntegratedInstallerLogger.Logger.Error(ex.Message);
            }
            finally
            {
                // Closes the key on every path, including after an exception.
                registryKey?.Close();
            }
        }

        /// <summary>
        /// Action after a process Installation or Uninstallation is ended.
        /// </summary>
        /// <param name="sender">Object that launch the event</param>
        /// <param name="e">Event information</param>
        private void OnInstallationProcessStatus(object sender, InstallationEventArgs e)
        {
            // Sets the flags that the view model and the wait loops in StartInstallation read;
            // each end state also raises ProcessIsCompletedStatusChanged.
            Enumerators.HPDIICheckProcessStatus status = e.Status;
            InstallConfigurationBase component = e.Component;

            // To core feature of the component process must start the process status to work ok.
            component.StartStatusProcess();

            switch (status)
            {
                case Enumerators.HPDIICheckProcessStatus.ProcessInProgress:
                    component.IsProcessInProgress = true;
                    // Clearing this flag also ends the download wait in StartInstallation for this
                    // component.
                    component.IsDownloadInProgress = false;
                    break;
                case Enumerators.HPDIICheckProcessStatus.ProcessReadyCompleted:
                    component.IsProcessCompleted = true;
                    component.IsReady = true;
                    this.LaunchProcessIsCompletedStatusEvent();
                    break;
                case Enumerators.HPDIICheckProcessStatus.ProcessFailedDowngrade:
                    component.IsProcessCompleted = true;
                    component.IsDowngrade = true;
                    this.LaunchProcessIsCompletedStatusEvent();
                    break;
                case Enumerators.HPDIICheckProcessStatus.ProcessFailedCompleted:
                    component.IsProcessCompleted = true;
                    component.IsFailed = true;
                    this.LaunchProcessIsCompletedStatusEvent();
                    break;
                // Clears both progress flags, so a wait still running for this component stops on
                // the next poll.
                case Enumerators.HPDIICheckProcessStatus.ProcessCancelled:
                    component.IsProcessCompleted = true;
                    component.IsProcessInProgress = false;
                    component.IsDownloadInProgress = false;
                    this.LaunchProcessIsCompletedStatusEvent();
                    break;
                default:
                    break;
            }
        }

        private void LaunchProcessIsCompletedStatusEvent()
        {
            if (ProcessIsCompletedStatusChanged != null)
            {
                // Raised once for each component that reaches an end state, not once for the whole
                // run.
                ProcessIsCompletedStatusChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// The file is written only when it does not exist yet, so an existing preview status is
        /// kept. The hpclick folder is created when the app has not created it yet.
        /// </summary>
        private void DoPreviewStatusCheck()
        {
            // The file goes in a subfolder of the roaming application data folder.
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), HPCLICKAPPDATAFOLDER, PREVIEWINFOFILE);
            if (!File.Exists(path))
            {
                // CreateDirectory does nothing when the folder already exists. An IO error here or
                // in the write below is not caught in this method and reaches StartInstallation.
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                File.WriteAllText(path, "{\"PreviewStatus\": true}");
            }
        }
    }
}
