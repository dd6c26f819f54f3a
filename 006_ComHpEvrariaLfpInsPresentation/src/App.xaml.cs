using System;
using System.IO;
using System.Linq;
using System.Windows;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Wrappers;
using Com.Hp.Evraria.Lfp.Ins.Model.AppSettings;
using Com.Hp.Evraria.Lfp.Ins.Model.Utilities;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Controllers;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Installation;
using log4net.Config;
using Microsoft.Win32;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation
{
    /// <summary>
    /// Reads the configuration and the command line, and opens the flow that the state of this
    /// machine implies: unsupported operating system, newer installer installed, upgrade,
    /// maintenance or first installation.
    /// </summary>
    public partial class App : Application
    {
        private IDiscoveryManager discoveryManager;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Logging is configured before the first log line is written.
            XmlConfigurator.Configure();
            HPDIntegratedInstallerLogger.Logger.Info("App:OnStartup() ---> Arguments: " + string.Join(" ", e.Args));

            // The result is read through ConfigManager.ConfigData, which is checked below.
            ConfigManager.Deserialize<ConfigData>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppConstants.ConfigFilePath));
            ParameterParser parameters = ParameterParser.ParseParameters(e.Args);
            // The manager is kept in a field so OnExit can stop discovery whichever wizard ran.
            discoveryManager = new DiscoveryManager(new MulticastDns());
            var navigationController = new NavigationController(discoveryManager) { ParameterParser = parameters };

            // The null check comes first because IsOperatingSystemSupported reads ConfigData.
            if (ConfigManager.ConfigData == null || !IsOperatingSystemSupported())
            {
                navigationController.ShowErrorInstallationView();
                Shutdown();
                return;
            }

            InstallationManager.RegistryCleaner("Queues Installed");
            InstallationManager.RegistryCleaner("Apps Installed");
            string productKey = "SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products\\" + ConfigManager.ConfigData.Product;
            string installedVersion = HPDesignjetVersion.GetVersionFromRegistry("Installer Version", productKey, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, RegistryView.Default);
            // The configured version comes first and the installed one second. True means the
            // installed installer is newer than this one, and only the lower-version view is
            // shown.
            if (HPDesignjetVersion.IsNewVersionAvailable(ConfigManager.ConfigData.Version, installedVersion))
            {
                navigationController.ShowLowerInstallationView();
                Shutdown();
                return;
            }

            var installationManager = new InstallationManager();
            bool isInstalled = InstallationComponents.Installed(installationManager).Count > 0;
            // Pending upgrades open the upgrade wizard unless an uninstall was requested. An
            // uninstall request opens maintenance even when nothing is installed.
            if (isInstalled && !parameters.Uninstall && installationManager.CountComponentsToUpgrade() > 0)
            {
                navigationController.ShowWizardUpgradeInstallationView(parameters);
            }
            else if (isInstalled || parameters.Uninstall)
            {
                navigationController.ShowWizardMaintenanceInstallationView(parameters);
            }
            else
            {
                navigationController.ShowWizardFirstInstallationView(parameters);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Stops a discovery still running when the program ends. The field is null if
            // OnStartup failed before creating it.
            discoveryManager?.StopDiscovery();
            HPDIntegratedInstallerLogger.Logger.Info("App:OnExit() ---> Exit code " + e.ApplicationExitCode);
            // The result of a silent run (HPDIIExitCodeType) is the process's exit code.
            Environment.ExitCode = e.ApplicationExitCode;
            base.OnExit(e);
        }

        /// <summary>
        /// A printer of the configuration supports this operating system, and a driver this
        /// architecture.
        /// </summary>
        private static bool IsOperatingSystemSupported()
        {
            // Both must hold: at least one SKU lists this OS by name, and at least one configured
            // driver resolves on this machine.
            return ConfigManager.ConfigData.SKUConfigurationList.Any(x => x.SkuOSList.Any(os => os.OS_Name == InstallationManager.OsName))
                && ConfigManager.ConfigData.DriverList.Any(x => InstallationManager.SelectAnyDriverIdFromConfigFile(x.Id) != null);
        }
    }
}
