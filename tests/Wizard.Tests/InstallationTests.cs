using System.IO;
using System.Linq;
using Com.Hp.Evraria.Lfp.Ins.Model.development;
using Com.Hp.Evraria.Lfp.Ins.Model.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Installation;
using System.Xml.Serialization;
using Microsoft.Win32;
using Xunit;

namespace Wizard.Tests
{
    public class InstallationTests
    {
        private const string Product = @"SOFTWARE\IXVEVO\IXVEVO Large Format Installer\Products\IXVEVO DesignJet and PageWide XL";

        public InstallationTests()
        {
            Sandbox.Use();
        }

        [Fact]
        public void AFirstInstallationInstallsThePrintersDriverThroughTheElevatedHelperAndAMaintenanceUninstallRemovesIt()
        {
            string[] result = EntryAssemblyDomain.Run(InstallTheDriverOfAPrinter);

            Assert.Equal(new[] { "LFPSA,AppCenter", "Success", "ProcessReadyCompleted", "True" }, result);
            Assert.True(File.Exists(Path.Combine(Sandbox.PrintSystem, "driverstore", "psa.inf")));
            Assert.True(File.Exists(Path.Combine(Sandbox.PrintSystem, "driverstore", "service.inf")));
            Assert.Equal("DesignJet T650 PSA", File.ReadAllText(Path.Combine(Sandbox.PrintSystem, "queues", "DesignJet T650", "driver")));
            using (var queue = Registry.LocalMachine.OpenSubKey(Product + @"\Queues Installed\DesignJet T650"))
            {
                Assert.Equal("127.0.0.1", queue.GetValue("Installed Queue Address"));
            }

            // The maintenance wizard finds the installed driver through the queue that uses it.
            var manager = new InstallationManager();
            var components = InstallationComponents.Installed(manager);
            Assert.Equal(ComponentId.LFPSA, Assert.Single(components).Id);

            Assert.Equal(HPDIIProcessError.Success, manager.StartUninstallation(components));

            Assert.True(components[0].IsReady);
            Assert.False(Directory.Exists(Path.Combine(Sandbox.PrintSystem, "queues", "DesignJet T650")));
            Assert.False(File.Exists(Path.Combine(Sandbox.PrintSystem, "drivers", "DesignJet T650 PSA")));
            Assert.Empty(InstallationComponents.Installed(manager));
            Assert.Null(Registry.LocalMachine.OpenSubKey(Product + @"\Queues Installed\DesignJet T650"));
        }

        [Fact]
        public void ThePrinterSupportAppInstallsWithItsCertificateAndDependenciesAndAnOlderOneIsADowngrade()
        {
            string folder = Path.Combine(Sandbox.Folder, "psa");
            string dependencies = Directory.CreateDirectory(Path.Combine(folder, "Dependencies", "x64")).FullName;
            string psa = Path.Combine(folder, "psa.inf");
            foreach (string file in new[] { psa, Path.Combine(folder, "psa.cer"), Path.Combine(dependencies, "Runtime_1.0.0.0_x64__abc.appx"), Path.Combine(folder, "Vendor.Support_24.1.9.0_x64__abc.msix") })
            {
                File.WriteAllText(file, string.Empty);
            }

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
            const string Printers = @"SYSTEM\CurrentControlSet\Control\Print\Printers";
            const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            const string Driver = @"SYSTEM\CurrentControlSet\Control\Print\Environments\Windows x64\Drivers\Version-3\DesignJet T650 PSA";
            try
            {
                // A queue of the configured driver and the Click app, both older than configured.
                Set(Printers + @"\Plotter", "Printer Driver", "DesignJet T650 PSA");
                Set(Driver, "DriverVersion", "24.0.0.0");
                Set(Uninstall + @"\{C1}", "DisplayName", "Click");
                Set(Uninstall + @"\{C1}", "DisplayVersion", "0.9.0.0");
                var manager = new InstallationManager();

                Assert.Equal(2, manager.CountComponentsToUpgrade());
                var components = InstallationComponents.ToUpgrade(manager);
                Assert.Equal(new[] { ComponentId.LFPSA, ComponentId.AppCenter }, components.Select(x => x.Id).ToArray());
                Assert.Equal(@"Drivers\PSA\psa.inf", components[0].FilePath);

                Set(Driver, "DriverVersion", "24.1.9.0");
                Assert.Equal(1, manager.CountComponentsToUpgrade());
                Assert.Equal(ComponentId.AppCenter, Assert.Single(InstallationComponents.ToUpgrade(manager)).Id);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(Printers, false);
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall, false);
                Registry.LocalMachine.DeleteSubKeyTree(Driver, false);
            }
        }

        [Fact]
        public void TheSelectedComponentsAreKeptInTheInstallersFile()
        {
            var components = InstallationComponents.ForPrinter("DesignJet T1700", "127.0.0.1", new InstallationManager());
            ConfigurationManager.Instance.InstallationInfo.ComponentsSelectedList.Clear();
            foreach (var component in components)
            {
                ConfigurationManager.Instance.InstallationInfo.ComponentsSelectedList.Add(component);
            }

            ConfigurationManager.Instance.SaveToDisk();

            using (var file = File.OpenRead(ConfigurationManager.Instance.InstallerInfoFilePath.Replace('\\', '/')))
            {
                var saved = (InstallationConfiguration)new XmlSerializer(typeof(InstallationConfiguration)).Deserialize(file);
                Assert.Collection(
                    saved.ComponentsSelectedList,
                    x => Assert.True(x is InstallDriverConfigurationVM && x.Id == ComponentId.LFPSA && x.QueueName == "DesignJet T1700" && x.Address == "127.0.0.1" && x.IsSelected),
                    x => Assert.True(x is InstallAppConfigurationVM && x.Id == ComponentId.AppCenter && x.RegistryEntry == "Click"));
            }
        }

        private static void Set(string keyPath, string name, string value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// The wizard's components for the printer it found, of which the driver is installed.
        /// </summary>
        private static void InstallTheDriverOfAPrinter()
        {
            Sandbox.Use();
            var manager = new InstallationManager();
            var components = InstallationComponents.ForPrinter("IXVEVO DesignJet T650 Printer", "127.0.0.1", manager);
            InstallConfigurationBase driver = components[0];
            Sandbox.Inf(driver.FilePath, "[Models]\n\"DesignJet T650 PSA\" = PSA\n");
            Sandbox.Inf(driver.ExtensionFilePath);

            HPDIIProcessError result = manager.StartInstallation(new[] { driver }, HPDesignjetTypeOfInstallation.FirstInstallation, false);
            EntryAssemblyDomain.Keep(string.Join(",", components.Select(x => x.Id)), result, driver.ProcessStatus, driver.IsReady);
        }
    }
}
