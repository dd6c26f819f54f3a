/*
 * Turns the loaded configuration, the print queues and the registry into lists of component
 * objects. ForPrinter matches the model to an SKU and the current OS entry, then adds its defined
 * drivers followed by its visible apps. Installed builds driver components from the drivers that
 * print queues use, and app components from the subkeys under the uninstall key. ToUpgrade filters
 * the result of Installed by comparing installed versions with configured ones. NewApp, AppView
 * and ParseId let these paths fill app fields, pick the registry view and map ids the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;
using Com.Hp.Evraria.Lfp.Ins.Model.AppSettings;
using Com.Hp.Evraria.Lfp.Ins.Presentation.ViewModels;
using Microsoft.Win32;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Installation
{
    /// <summary>
    /// Builds the components the wizards hand to InstallationManager from the configuration: those
    /// of a printer for an installation, those installed for an uninstallation, and those with a
    /// newer version for an upgrade. Drivers always come first.
    /// </summary>
    public static class InstallationComponents
    {
        /// <summary>
        /// Apps are located by the DisplayName value of a subkey under this key, and their
        /// uninstall commands and DisplayVersion are read from that subkey.
        /// </summary>
        private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// The supported SKU whose name the printer's model holds, or null.
        /// </summary>
        public static SKUConfigurationData FindSku(string model)
        {
            // Case-insensitive substring match, so a model "abc-100 series" matches SKU name
            // "ABC-100". The first SKU in configuration order wins, which means a shorter name
            // listed earlier beats a longer one that contains it. A null or empty model returns
            // null without searching.
            return string.IsNullOrEmpty(model) ? null : ConfigManager.ConfigData.SKUConfigurationList.FirstOrDefault(
                x => model.IndexOf(x.SkuName, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// The drivers and apps that the SKU references for this operating system; empty when the
        /// model or the operating system is not supported.
        /// </summary>
        public static List<InstallConfigurationBase> ForPrinter(string model, string address, InstallationManager manager)
        {
            var components = new List<InstallConfigurationBase>();
            SKUConfigurationData sku = FindSku(model);
            // A null SKU propagates to a null skuOS, so an unknown model and an unlisted OS both
            // end in the empty list; the OS name must match exactly.
            SkuOS skuOS = sku?.SkuOSList.FirstOrDefault(x => x.OS_Name == InstallationManager.OsName);
            if (skuOS == null)
            {
                return components;
            }

            foreach (var refDriver in skuOS.RefSupportedDriverList)
            {
                // Referenced drivers that the configuration does not define are skipped without
                // notice.
                OsIdDriver driver = InstallationManager.SelectAnyDriverIdFromConfigFile(refDriver.IdRefSupportedDriver);
                if (driver != null)
                {
                    // QueueName takes the SKU's display name, and Address takes the printer
                    // address from the wizard.
                    components.Add(new InstallDriverConfigurationVM
                    {
                        Id = ParseId(refDriver.IdRefSupportedDriver),
                        DisplayName = sku.NameToDisplay,
                        QueueName = sku.NameToDisplay,
                        DriverName = refDriver.DriverName,
                        Model = sku.SkuName,
                        Address = address,
                        FilePath = driver.FilePath,
                        ExtensionFilePath = driver.ExtensionFilePath,
                        OSType = driver.OSType,
                        SizeMB = driver.FeatureSizeMB,
                        IsMandatory = refDriver.Mandatory,
                        IsSelected = refDriver.IsSelected,
                        CurrentInstallationManager = manager,
                    });
                }
            }

            // Apps are added after all drivers, and only apps marked visible are offered.
            foreach (var refApp in skuOS.RefSupportedAppList)
            {
                OsIdApp app = manager.SelectAnyAppIdFromConfigFile(refApp.IdRefSupportedApp);
                if (app != null && app.Visible)
                {
                    // NewApp fills the installer fields; the SKU-specific model, mandatory flag
                    // and default selection are added here.
                    InstallAppConfigurationVM component = NewApp(refApp.IdRefSupportedApp, app, manager);
                    component.Model = sku.SkuName;
                    component.IsMandatory = refApp.Mandatory;
                    component.IsSelected = refApp.IsSelected;
                    components.Add(component);
                }
            }

            return components;
        }

        /// <summary>
        /// One driver component for each configured driver that a print queue uses, and the
        /// configured apps found installed, all selected.
        /// </summary>
        public static List<InstallConfigurationBase> Installed(InstallationManager manager)
        {
            var components = new List<InstallConfigurationBase>();
            // Distinct drops queues that share a driver name, so two queues on driver "X" give one
            // component; the id check below also drops different names that map to the same id.
            foreach (var driverName in manager.GetPrintersDriversInstalled().Distinct())
            {
                // The id string is compared with the Id of the components already added, as text.
                string id = InstallationManager.GetInfoRequired(driverName, HPDIIMaintenanceComponentsToInstall.Drivers);
                if (!components.Any(x => x.Id.ToString() == id))
                {
                    components.Add(new InstallDriverConfigurationVM { Id = ParseId(id), DisplayName = driverName, DriverName = driverName, IsSelected = true, CurrentInstallationManager = manager });
                }
            }

            foreach (var appId in manager.GetAppsIdsToInstall())
            {
                OsIdApp app = manager.SelectAnyAppIdFromConfigFile(appId);
                // Only apps that the configuration marks as uninstallable are looked for.
                if (app != null && app.Uninstall)
                {
                    HPDesignjetTypeOfRegistryBase baseKey;
                    // The view follows the app's own OSType; the search returns the matching
                    // subkey path and, through baseKey, the hive that held it.
                    RegistryView view = AppView(app);
                    string keyPath = HPDesignjetModifyRegistry.SearchRegistryEntryInAllSubkeys("DisplayName", app.RegistryEntry, UninstallKeyPath, view, out baseKey);
                    // No matching registry entry means the app is not installed, so it is left
                    // out.
                    if (!string.IsNullOrEmpty(keyPath))
                    {
                        InstallAppConfigurationVM component = NewApp(appId, app, manager);
                        // QuietUninstallString is preferred; UninstallString is read only when the
                        // first read returns null, and the result is null when neither exists.
                        component.UninstallString = (HPDesignjetModifyRegistry.ReadRegisterEntry("QuietUninstallString", keyPath, baseKey, view)
                            ?? HPDesignjetModifyRegistry.ReadRegisterEntry("UninstallString", keyPath, baseKey, view))?.ToString();
                        component.IsSelected = true;
                        components.Add(component);
                    }
                }
            }

            return components;
        }

        /// <summary>
        /// The installed components whose configured version is newer than the installed one, by the
        /// rules of InstallationManager.CountComponentsToUpgrade.
        /// </summary>
        public static List<InstallConfigurationBase> ToUpgrade(InstallationManager manager)
        {
            var components = new List<InstallConfigurationBase>();
            // Driver versions are read from the view native to the machine's architecture, whereas
            // apps use the view of their own OSType.
            RegistryView driverView = ArchitectureOS.Is64Architecture() ? RegistryView.Registry64 : RegistryView.Registry32;
            foreach (var component in Installed(manager))
            {
                if (component.IsDriver)
                {
                    string path = manager.GetRegistryDriverPath(component.Id.ToString(), component.DriverName);
                    string installed = HPDesignjetVersion.GetVersionFromRegistry("DriverVersion", path, HPDesignjetTypeOfRegistryBase.HKeyLocalMachine, driverView);
                    OsIdDriver driver = InstallationManager.SelectAnyDriverIdFromConfigFile(component.Id.ToString());
                    // Only when a newer version is configured does the component get the
                    // configured installer path, which Installed does not set.
                    if (driver != null && HPDesignjetVersion.IsNewVersionAvailable(installed, driver.VersionNumber))
                    {
                        component.FilePath = driver.FilePath;
                        components.Add(component);
                    }
                }
                else
                {
                    // Installed does not keep the OsIdApp, so the configuration is looked up again
                    // by id.
                    OsIdApp app = manager.SelectAnyAppIdFromConfigFile(component.Id.ToString());
                    HPDesignjetTypeOfRegistryBase baseKey;
                    string keyPath = HPDesignjetModifyRegistry.SearchRegistryEntryInAllSubkeys("DisplayName", app.RegistryEntry, UninstallKeyPath, AppView(app), out baseKey);
                    // The installed version is the DisplayVersion of the same uninstall subkey in
                    // which the app was found.
                    string installed = HPDesignjetVersion.GetVersionFromRegistry("DisplayVersion", keyPath, baseKey, AppView(app));
                    if (HPDesignjetVersion.IsNewVersionAvailable(installed, app.VersionNumber))
                    {
                        components.Add(component);
                    }
                }
            }

            return components;
        }

        private static InstallAppConfigurationVM NewApp(string appId, OsIdApp app, InstallationManager manager)
        {
            return new InstallAppConfigurationVM
            {
                Id = ParseId(appId),
                DisplayName = ConfigManager.ConfigData.AppList.First(x => x.Id == appId).Description,
                FilePath = app.InstallerPath,
                InstallerArgs = app.InstallerArguments,
                WaitForExit = app.WaitForExit,
                UninstallCommand = app.UninstallCommand,
                RegisterInstallation = app.RegisterInstallation,
                RegistryEntry = app.RegistryEntry,
                OSType = app.OSType,
                SizeMB = app.FeatureSizeMB,
                CurrentInstallationManager = manager,
            };
        }

        private static RegistryView AppView(OsIdApp app)
        {
            // Only "x64", in any case, selects the 64-bit view; any other OSType, including null,
            // means 32-bit.
            return string.Equals(app.OSType, "x64", StringComparison.OrdinalIgnoreCase) ? RegistryView.Registry64 : RegistryView.Registry32;
        }

        private static ComponentId ParseId(string id)
        {
            ComponentId componentId;
            // Parsing ignores case; a null, empty or unmatched id gives ComponentId.Unknown.
            return Enum.TryParse(id, true, out componentId) ? componentId : ComponentId.Unknown;
        }
    }
}
