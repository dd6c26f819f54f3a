/*
 * Drives the wizard's InstallationManager and its components end to end inside Sandbox. There the
 * registry, home, config folder and print system all sit under one temporary folder, and the
 * programs the wizard starts come from stubs/windows and the test output folder. The install runs
 * in a second application domain through EntryAssemblyDomain, because the wizard resolves
 * component files against the entry assembly. The checks and the uninstall then run in the test's
 * own domain, which sees the same files because Sandbox.Folder is keyed by process id. Static
 * configuration and registry keys are shared, so a test that adds to them removes its additions in
 * a finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Com.Hp.Evraria.Lfp.Ins.Model.AppSettings;
using Com.Hp.Evraria.Lfp.Ins.Model.development;
using Com.Hp.Evraria.Lfp.Ins.Model.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Installation;
using System.Xml.Serialization;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Microsoft.Win32;
using Xunit;

namespace Wizard.Tests
{
    public class InstallationTests
    {
        /// <summary>
        /// The key under which the wizard records installed queues and their addresses.
        /// </summary>
        private const string Product = @"SOFTWARE\IXVEVO\IXVEVO Large Format Installer\Products\IXVEVO DesignJet and PageWide XL";

        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// The path has a space and an upper-case extension, so the test can check that the
        /// uninstall command is stored unchanged.
        /// </summary>
        private static readonly string ClickUninstaller = Path.Combine(Sandbox.Folder, "Click", "Uninstall Click.EXE");

        public InstallationTests()
        {
            // Runs Sandbox's static constructor, which sets the environment and loads the
            // configuration before any test touches the registry or ConfigManager.
            Sandbox.Use();
        }

        [Fact]
        public void AFirstInstallationInstallsThePrintersDriverThroughTheElevatedHelperAndAMaintenanceUninstallRemovesIt()
        {
            // The values come back as strings, in the order passed to Keep, because assertions
            // cannot cross application domains.
            string[] result = EntryAssemblyDomain.Run(InstallTheDriverOfAPrinter);

            // The app followed the driver, and its protocol, registered at the wait's last check, was launched;
            // its preview status was written although the app made no folder of its own.
            Assert.Equal(new[] { "LFPSA,Machan", "Success", "ProcessReadyCompleted", "True", "ProcessReadyCompleted", "True" }, result);
            // The preview file lands under XDG_CONFIG_HOME, which Sandbox sets to the .config
            // folder.
            Assert.True(File.Exists(Path.Combine(Sandbox.Folder, ".config", "hpclick", "previewinfo.json")));
            // Both the driver's INF and its extension INF are copied into driverstore.
            Assert.True(File.Exists(Path.Combine(Sandbox.PrintSystem, "driverstore", "psa.inf")));
            Assert.True(File.Exists(Path.Combine(Sandbox.PrintSystem, "driverstore", "service.inf")));
            Assert.Equal("DesignJet T850 PSA", File.ReadAllText(Path.Combine(Sandbox.PrintSystem, "queues", "DesignJet T850", "driver")));
            using (var queue = Registry.LocalMachine.OpenSubKey(Product + @"\Queues Installed\DesignJet T850"))
            {
                // The address given to ForPrinter is stored on the queue's record.
                Assert.Equal("127.0.0.1", queue.GetValue("Installed Queue Address"));
            }

            // The app's uninstall command, a plain path with no special folder (with a space and an upper-case
            // extension), is registered as it is.
            using (var click = Registry.LocalMachine.OpenSubKey(Uninstall + @"\{C1}"))
            {
                Assert.Equal(ClickUninstaller + " /S", click.GetValue("QuietUninstallString"));
            }

            // The maintenance wizard finds the installed driver through the queue that uses it, and the app.
            var manager = new InstallationManager();
            // The installed components are found from the queue that uses the driver and from the
            // app's Uninstall entry.
            var components = InstallationComponents.Installed(manager);
            Assert.Equal(new[] { ComponentId.LFPSA, ComponentId.Machan }, components.Select(x => x.Id).ToArray());

            // Uninstalls the driver and the app that were installed in the other domain.
            Assert.Equal(HPDIIProcessError.Success, manager.StartUninstallation(components));

            Assert.True(components[0].IsReady);
            Assert.False(Directory.Exists(Path.Combine(Sandbox.PrintSystem, "queues", "DesignJet T850")));
            Assert.False(File.Exists(Path.Combine(Sandbox.PrintSystem, "drivers", "DesignJet T850 PSA")));
            // The script writes its arguments to a .ran file beside itself, so "/S" shows that the
            // switch was passed as an argument and not as part of the path.
            Assert.Equal("/S\n", File.ReadAllText(ClickUninstaller + ".ran"));
            // The script uninstaller writes no registry value, so the app's Uninstall entry is
            // removed here before checking that nothing is left as installed.
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall, false);
            Assert.Empty(InstallationComponents.Installed(manager));
            // Uninstalling the driver also removed the queue's record.
            Assert.Null(Registry.LocalMachine.OpenSubKey(Product + @"\Queues Installed\DesignJet T850"));
        }

        [Fact]
        public void AComponentThatFailsMakesTheInstallationAndTheUninstallationFail()
        {
            // A driver whose package is missing.
            string[] result = EntryAssemblyDomain.Run(() =>
            {
                Sandbox.Use();
                // ForPrinter gives the driver first.
                var driver = InstallationComponents.ForPrinter("IXVEVO DesignJet T850 Printer", "127.0.0.1", new InstallationManager())[0];
                // Points the driver at an INF that does not exist, so StartInstallation returns
                // InstallingError.
                driver.FilePath = @"Drivers\missing.inf";
                EntryAssemblyDomain.Keep(new InstallationManager().StartInstallation(new[] { driver }, HPDesignjetTypeOfInstallation.FirstInstallation, false));
            });
            Assert.Equal(new[] { "InstallingError" }, result);

            // An app whose uninstaller ends with an error.
            var app = new InstallAppConfigurationVM { UninstallString = Sandbox.Script(Path.Combine(Sandbox.Folder, "Failing", "Uninstall.exe"), "exit 1") };
            // The script exits with 1, so the uninstall reports UninstallingError and marks the
            // app IsFailed.
            Assert.Equal(HPDIIProcessError.UninstallingError, new InstallationManager().StartUninstallation(new[] { app }));
            Assert.True(app.IsFailed);
        }

        [Fact]
        public void ThePrinterSupportAppInstallsWithItsCertificateAndDependenciesAndAnOlderOneIsADowngrade()
        {
            string folder = Path.Combine(Sandbox.Folder, "psa");
            string dependencies = Directory.CreateDirectory(Path.Combine(folder, "Dependencies", "x64")).FullName;
            string psa = Path.Combine(folder, "psa.inf");
            // Empty files are enough, because the helper reads package names and versions from the
            // file names.
            foreach (string file in new[] { psa, Path.Combine(folder, "psa.cer"), Path.Combine(dependencies, "Runtime_1.0.0.0_x64__abc.appx"), Path.Combine(folder, "Vendor.Support_24.1.9.0_x64__abc.msix") })
            {
                File.WriteAllText(file, string.Empty);
            }

            // Installs the certificate and both packages. Each package appears under packages by
            // its file name without the extension.
            Assert.Equal(HPDIIProcessError.Success, PsaInstallationHelper.InstallPSAPackage(Path.Combine(folder, "service.inf"), psa));
            Assert.True(File.Exists(Path.Combine(Sandbox.PrintSystem, "certificates", "psa.cer")));
            Assert.True(File.Exists(Path.Combine(Sandbox.PrintSystem, "packages", "Runtime_1.0.0.0_x64__abc")));
            Assert.True(File.Exists(Path.Combine(Sandbox.PrintSystem, "packages", "Vendor.Support_24.1.9.0_x64__abc")));

            File.Move(Path.Combine(folder, "Vendor.Support_24.1.9.0_x64__abc.msix"), Path.Combine(folder, "Vendor.Support_24.1.2.0_x64__abc.msix"));
            Assert.Equal(HPDIIProcessError.DowngradeError, PsaInstallationHelper.InstallPSAPackage(Path.Combine(folder, "service.inf"), psa));
        }

        [Fact]
        public void AnUpgradeCountsAndBuildsTheInstalledComponentsWithANewerVersion()
        {
            // Queues are read under Printers, and a driver's installed version under its Drivers
            // key.
            const string Printers = @"SYSTEM\CurrentControlSet\Control\Print\Printers";
            const string Driver = @"SYSTEM\CurrentControlSet\Control\Print\Environments\Windows x64\Drivers\Version-3\DesignJet T850 PSA";
            try
            {
                // A queue of the configured driver and the Click app, both older than configured, with a printer
                // that supports another operating system only listed first.
                ConfigManager.ConfigData.SKUConfigurationList.Insert(0, new SKUConfigurationData { SkuName = "T1100", SkuOSList = new List<SkuOS> { new SkuOS { OS_Name = "Win7" } } });
                // A queue named Plotter uses the configured driver, so that driver counts as
                // installed.
                Set(Printers + @"\Plotter", "Printer Driver", "DesignJet T850 PSA");
                Set(Driver, "DriverVersion", "24.0.0.0");
                Set(Uninstall + @"\{C1}", "DisplayName", "Click");
                Set(Uninstall + @"\{C1}", "DisplayVersion", "0.9.0.0");
                var manager = new InstallationManager();

                Assert.Equal(2, manager.CountComponentsToUpgrade());
                var components = InstallationComponents.ToUpgrade(manager);
                Assert.Equal(new[] { ComponentId.LFPSA, ComponentId.Machan }, components.Select(x => x.Id).ToArray());
                // The file path comes from the configuration, not from the registry.
                Assert.Equal(@"Drivers\PSA\psa.inf", components[0].FilePath);

                Set(Driver, "DriverVersion", "24.1.9.0");
                Assert.Equal(1, manager.CountComponentsToUpgrade());
                Assert.Equal(ComponentId.Machan, Assert.Single(InstallationComponents.ToUpgrade(manager)).Id);
            }
            finally
            {
                // Removes the inserted SKU, because ConfigData is static and the other tests
                // expect the shipped list.
                ConfigManager.ConfigData.SKUConfigurationList.RemoveAt(0);
                Registry.LocalMachine.DeleteSubKeyTree(Printers, false);
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall, false);
                Registry.LocalMachine.DeleteSubKeyTree(Driver, false);
            }
        }

        [Fact]
        public void TheSelectedComponentsAreKeptInTheInstallersFile()
        {
            // For this printer ForPrinter gives a driver and an app, both kept in the installer's
            // file.
            var components = InstallationComponents.ForPrinter("DesignJet Q770", "127.0.0.1", new InstallationManager());
            ConfigurationManager.Instance.InstallationInfo.ComponentsSelectedList.Clear();
            foreach (var component in components)
            {
                ConfigurationManager.Instance.InstallationInfo.ComponentsSelectedList.Add(component);
            }

            ConfigurationManager.Instance.SaveToDisk();

            // The path is built with backslashes, and turning them into slashes opens it as a Unix
            // path.
            using (var file = File.OpenRead(ConfigurationManager.Instance.InstallerInfoFilePath.Replace('\\', '/')))
            {
                // Deserializing as the base configuration checks that each component comes back as
                // its own derived type.
                var saved = (InstallationConfiguration)new XmlSerializer(typeof(InstallationConfiguration)).Deserialize(file);
                Assert.Collection(
                    saved.ComponentsSelectedList,
                    x => Assert.True(x is InstallDriverConfigurationVM && x.Id == ComponentId.LFPSA && x.QueueName == "DesignJet Q770" && x.Address == "127.0.0.1" && x.IsSelected),
                    x => Assert.True(x is InstallAppConfigurationVM && x.Id == ComponentId.Machan && x.RegistryEntry == "Click"));
            }
        }

        [Fact]
        public void TheFirmwareCheckComparesTheListedFirmwareWithThePrintersAsAVersion()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Sandbox.Folder, "firmware")).FullName;
            // Lists firmware 2.10 for one model only.
            File.WriteAllText(Path.Combine(folder, "printers.json"), "[{\"ModelName\":\"DesignJet T850\",\"FirmwareVersion\":\"2.10\",\"Culture\":\"Global\"}]");
            string workingFolder = Directory.GetCurrentDirectory();
            try
            {
                // UpdateNeeded reads printers.json from the current directory, so the directory is
                // switched here and restored in the finally block.
                Directory.SetCurrentDirectory(folder);
                // Read as a version, 2.10 has minor part 10, which is above the printer's 9, so an
                // update is needed even though 2.10 is less than 2.9 as a decimal.
                Assert.True(CheckFirmware.CheckFirmware.UpdateNeeded("DesignJet T850", "2.9", "en-US"));
                // A model missing from the list needs no update.
                Assert.False(CheckFirmware.CheckFirmware.UpdateNeeded("DesignJet Q770", "2.9", "en-US"));
            }
            finally
            {
                Directory.SetCurrentDirectory(workingFolder);
            }
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it with its parents, so Set works on paths that do
        /// not exist yet.
        /// </summary>
        private static void Set(string keyPath, string name, string value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// The wizard's components for the printer it found: the driver, then the app, whose
        /// installer is a script: the software list holds no app, so its download fails and the given
        /// file runs.
        /// </summary>
        private static void InstallTheDriverOfAPrinter()
        {
            // Static state is per domain, so Sandbox's constructor must run again in this one.
            Sandbox.Use();
            // Sends log4net events to the appender so it can react to the wizard's log messages
            // while the install runs.
            BasicConfigurator.Configure(new ProtocolRegisteredAtTheLastCheck());
            var manager = new InstallationManager();
            var components = InstallationComponents.ForPrinter("IXVEVO DesignJet T850 Printer", "127.0.0.1", manager);
            InstallConfigurationBase driver = components[0];
            InstallConfigurationBase app = components[1];
            // Writes the driver's INF where the wizard resolves FilePath, naming the model that
            // the queue will use.
            Sandbox.Inf(driver.FilePath, "[Models]\n\"DesignJet T850 PSA\" = PSA\n");
            // The extension INF names no models.
            Sandbox.Inf(driver.ExtensionFilePath);
            // The installer script just runs true, so it exits with 0.
            app.FilePath = Sandbox.Script(Path.Combine(Sandbox.Folder, "Click", "ClickSetup.exe"), "true");
            app.WaitForExit = false;
            // The command is the script's path with /S appended, and the test later expects it
            // stored unchanged.
            app.UninstallCommand = Sandbox.Script(ClickUninstaller, "echo \"$@\" > \"$0.ran\"") + " /S";
            // The DisplayName lets the wizard find the app in the Uninstall key.
            Set(Uninstall + @"\{C1}", "DisplayName", "Click");

            HPDIIProcessError result;
            // The list server serves an empty folder, so the app's download finds nothing.
            using (new PelriRix.Tests.SoftwareListServer(Directory.CreateDirectory(Path.Combine(Sandbox.Folder, "software")).FullName))
            {
                result = manager.StartInstallation(new[] { driver, app }, HPDesignjetTypeOfInstallation.FirstInstallation, false);
            }

            // The ids are joined with commas, giving "LFPSA,Machan".
            EntryAssemblyDomain.Keep(string.Join(",", components.Select(x => x.Id)), result, driver.ProcessStatus, driver.IsReady, app.ProcessStatus, ProtocolRegisteredAtTheLastCheck.Launched);
        }

        /// <summary>
        /// Registers the app's hppreview protocol when the wizard's wait for it starts its last
        /// check, and notes whether the wizard then launched it.
        /// </summary>
        private class ProtocolRegisteredAtTheLastCheck : AppenderSkeleton
        {
            /// <summary>
            /// Counts the wizard's retry messages for the protocol search.
            /// </summary>
            private int retries;

            /// <summary>
            /// Static, so the test body can read it without holding the appender instance.
            /// </summary>
            public static bool Launched { get; private set; }

            protected override void Append(LoggingEvent loggingEvent)
            {
                string message = loggingEvent.RenderedMessage;
                // The first four retries find no protocol, and the fifth registers it so that the
                // wizard's last check succeeds.
                if (message.EndsWith("Retrying custom protocol search.") && ++this.retries == 5)
                {
                    using (var key = Registry.ClassesRoot.CreateSubKey("hppreview"))
                    {
                        // An empty URL Protocol value marks the key as a URL protocol handler.
                        key.SetValue("URL Protocol", string.Empty);
                    }
                }

                // The |= keeps Launched true once either message has been seen, and a logged
                // launch error still counts as an attempt to launch.
                Launched |= message.Contains("Custom protocol starting") || message.Contains("Error launching custom protocol");
            }
        }
    }
}
