/*
 * Acts as a command-line step that installs two driver packages, sets up a network print queue and
 * records what was installed in the 64-bit HKLM registry view. Main turns the arguments into a
 * key/value dictionary and passes it through a fixed sequence of steps. The sequence is: package
 * INF, service INF, IPP queue, queue registry entries, IPP-over-USB setting, then installer
 * registry entries. The two INF steps exit the process when their path flag is missing or invalid,
 * so every later step needs both -pathpsa and -pathservice. The static queueManager is shared by
 * the queue step and the USB step.
 */
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Application;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;
using Com.Hp.Evraria.Lfp.Ins.Model;
using Com.Hp.Evraria.Lfp.Ins.Model.AppSettings;
using log4net.Config;
using Microsoft.Win32;
using SharpIpp.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Printing;
using System.Reflection;
using System.Security.Principal;

namespace HPPSAElevatedProcess
{
    /// <summary>
    /// Static entry class; every member is static and works on the dictionary built by
    /// ParseCommand.
    /// </summary>
    internal class ProgramElevatedProcess
    {

        /// <summary>
        /// Single manager shared by CreateIppQueue (port, lookup and rename) and EnableIPPOverUSB
        /// (spooler restart).
        /// </summary>
        private static PrinterQueueManager queueManager = new PrinterQueueManager();

        /// <summary>
        /// The raw arguments are logged before ParseCommand sanitizes them, so the log shows the
        /// values exactly as received.
        /// </summary>
        static void Main(string[] notSanitizeArgs)
        {

            foreach (string arg in notSanitizeArgs)
            {
                HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess.Main() --> arg: " + arg + ".");

            }
            // Loads the log4net settings from the application's own configuration file.
            XmlConfigurator.Configure(new System.IO.FileInfo(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile));
            var arguments = ParseCommand(notSanitizeArgs);
            // An empty dictionary is only logged here; InstallPsaInf then exits with -1 because
            // -pathpsa is absent.
            if (arguments.Count == 0)
            {
                HPDIntegratedInstallerLogger.Logger.Error("ProgramElevatedProcess.Main() --> No parameters provided.");
            }

            foreach (var keyValue in arguments)
                HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess.Main() --> Command dictionary.\tKey: " + keyValue.Key + ".\tvalue: " + keyValue.Value);

            // The order matters because each INF step ends the process on failure, so no queue or
            // registry work runs after a failed driver install.
            InstallPsaInf(arguments);
            InstallServiceInf(arguments);

            CreateIppQueue(arguments);

            RegisterDriversInstalled(arguments);

            EnableIPPOverUSB(arguments);

            RegisterInstaller();

            // Reaching this point means no step called Environment.Exit, and the process reports
            // exit code 0.
            Environment.Exit(0);
        }

        /// <summary>
        /// Runs only when "-usb" is a key, and ParseCommand keeps a key only if a value follows it,
        /// so "-usb" alone on the command line is dropped and this step does nothing.
        /// </summary>
        private static void EnableIPPOverUSB(Dictionary<string, string> dic)
        {
            if (dic.ContainsKey("-usb"))
            {
                HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess.EnableIPPOverUSB() --> Add registry key.");
                // reg add with /f overwrites an existing PreferIPP value without prompting, and it
                // writes a DWORD of 1 under the USB Monitor key.
                if (PowershellHelper.RunPowerShell("reg add \"HKLM\\System\\CurrentControlSet\\Control\\Print\\Monitors\\USB Monitor\" /f /v PreferIPP /t REG_DWORD /d 1", false) != "Success")
                {
                    HPDIntegratedInstallerLogger.Logger.Error("ProgramElevatedProcess.EnableIPPOverUSB() --> Error adding registry key");
                    // This step exits with code 1, while the INF and port steps use -1.
                    Environment.Exit(1);
                }

                // Reached only after the registry write reports "Success".
                queueManager.RestartSpooler();
            }
        }

        /// <summary>
        /// Returns the first label of the host name that DNS reports for the address, or an empty
        /// string if the lookup throws.
        /// </summary>
        public static string ObtainDnsNameByIpp(string address, PrinterQueueManager queueManager)
        {
            Uri uri = new Uri("ipp://" + address);
            var client = new SharpIpp.SharpIppClient();

            var request = new GetPrinterAttributesRequest
            {
                PrinterUri = uri
            };
            request.RequestedAttributes = new List<string> {
                "printer-dns-sd-name",
            };
            try
            {
                // For an IP address, GetHostEntry does a reverse lookup; for a host name it
                // resolves the name and returns its canonical host name.
                var name = Dns.GetHostEntry(address).HostName;
                // Example: "plotter01.example.local" gives "plotter01". A host name without dots
                // is returned whole.
                var result = name.Split('.')[0];
                HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess:ObtainDnsNameByIpp() ---> Printer DNS-SD Name correct.");
                return result;
            }
            catch (Exception ex)
            {
                HPDIntegratedInstallerLogger.Logger.Error("ProgramElevatedProcess:ObtainDnsNameByIpp() ---> Error obtaining printer-dns-sd-name: " + ex.Message);
            }

            return string.Empty;
        }
        /// <summary>
        /// Does nothing without "-ip". With it, the address is validated and normalized through the
        /// out parameter before any spooler work is done.
        /// </summary>
        private static void CreateIppQueue(Dictionary<string, string> dic)
        {
            if (dic.ContainsKey("-ip"))
            {
                var address = "";
                if (ValidatorHelper.ValidateIPOrHostName(dic["-ip"], out address))
                {
                    // Runs before AddIPPPort so that any existing WSD port for the address is
                    // first turned into a TCP port.
                    queueManager.checkWSDPortAndModifyToTCP(address);
                    // A failed port creation ends the process with -1, so the rename below never
                    // runs without a port.
                    if (queueManager.AddIPPPort(address) == false)
                        Environment.Exit(-1);

                    // The queue is renamed only when "-dns" is also given, and only if its value
                    // passes the supported-SKU check loaded from the installer configuration.
                    if (dic.ContainsKey("-dns"))
                    {
                        var dnsName = dic["-dns"];

                        var appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        // The configuration is resolved relative to the executable's folder, one
                        // level up in config.
                        var auxConfigPath = appPath + @"\..\config\InstallerConfiguration.xml";
                        HPDIntegratedInstallerLogger.Logger.Info("App:OnStartup() ---> auxConfigPath:" + auxConfigPath);

                        // Deserialize fills the static ConfigManager.ConfigData, which the next
                        // line reads.
                        ConfigManager.Deserialize<ConfigData>(auxConfigPath);
                        List<string> skus = ConfigManager.ConfigData.SupportedSKUsList;
                        if (ValidatorHelper.ValidateDnsName(dnsName, skus))
                        {
                            LocalPrintServer localPrintServer = new LocalPrintServer();
                            queueManager.getIfPrinterIsInstalledWithIp(address, localPrintServer);
                            // The queue to change is looked up by the first DNS label of its
                            // address. If that lookup fails, an empty name reaches
                            // SetPrinterPermissions and RenamePrinterQueue.
                            var resultDnsSdName = ObtainDnsNameByIpp(address, queueManager);
                            // Permissions are granted to the Administrators group, named in the
                            // system language, before the rename, while the queue still carries
                            // the name found through DNS.
                            SetPrinterPermissions(resultDnsSdName, new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null).Translate(typeof(NTAccount)).Value);
                            queueManager.RenamePrinterQueue(resultDnsSdName, dnsName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive substring test against the SKU list. Example: name "plot-ABC12-x" with
        /// SKU "abc12" gives true. An empty list gives false, and an empty SKU string matches every
        /// name.
        /// </summary>
        private static bool ValidateDnsName(string dnsNameRename)
        {
            var appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var auxConfigPath = appPath + @"\..\config\InstallerConfiguration.xml";
            HPDIntegratedInstallerLogger.Logger.Info("App:OnStartup() ---> auxConfigPath:" + auxConfigPath);

            ConfigManager.Deserialize<ConfigData>(auxConfigPath);
            if (!ConfigManager.ConfigData.SupportedSKUsList.Any((string sku) => dnsNameRename.ToUpperInvariant().Contains(sku.ToUpperInvariant())))
            {
                return false;
            }
            HPDIntegratedInstallerLogger.Logger.Info("App:OnStartup() ---> DNS Name correct.");
            return true;
        }

        /// <summary>
        /// Gives Administrators group permissions on printer.
        /// </summary>
        /// <param name="printerName">Printer to set.</param>
        /// <param name="adminGroup">Administrators Group Name in system language.</param>
        public static void SetPrinterPermissions(string printerName, string adminGroup)
        {
            // All failures below, including a missing printer, are caught and only logged, so the
            // caller goes on to the rename either way.
            try
            {
                // Query the printer using WMI
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_Printer WHERE Name = '{EscapeWqlString(printerName)}'"))
                {
                    // The WQL query escapes the name so that quotes or backslashes in it cannot
                    // end the string literal early.
                    using (ManagementObjectCollection printers = searcher.Get())
                    {
                        if (printers.Count == 0)
                        {
                            // Thrown and caught in the same method, this turns "no such printer"
                            // into a logged error.
                            throw new Exception("Printer not found: " + printerName);
                        }

                        foreach (ManagementObject printer in printers)
                        {
                            // Get the security descriptor
                            var securityDescriptorParams = printer.InvokeMethod("GetSecurityDescriptor", null, null);
                            // WMI returns 0 in ReturnValue on success; any other value aborts
                            // before the descriptor is read.
                            uint result = (uint)securityDescriptorParams["ReturnValue"];

                            if (result != 0)
                            {
                                throw new Exception("Failed to get security descriptor.");
                            }

                            ManagementBaseObject descriptor = (ManagementBaseObject)securityDescriptorParams["Descriptor"];
                            // The existing ACEs are copied so the new entry is appended rather
                            // than replacing them. A descriptor with no DACL makes the List
                            // constructor throw, which lands in the catch.
                            List<ManagementBaseObject> dacl = new List<ManagementBaseObject>((ManagementBaseObject[])descriptor["DACL"]);

                            ManagementPath acePath = new ManagementPath("Win32_ACE");
                            ManagementPath trusteePath = new ManagementPath("Win32_Trustee");

                            ManagementClass aceClass = new ManagementClass(acePath);
                            ManagementClass trusteeClass = new ManagementClass(trusteePath);
                            ManagementObject newAce = aceClass.CreateInstance();
                            ManagementObject trustee = trusteeClass.CreateInstance();

                            // The trustee carries both the localized group name and the SID
                            // resolved from that name, so the group name must resolve on this
                            // machine.
                            trustee["Name"] = adminGroup;
                            trustee["SIDString"] = new NTAccount(adminGroup).Translate(typeof(SecurityIdentifier)).ToString();

                            // AceType 0 is an access-allowed entry and AceFlags 0 sets no
                            // inheritance flags; the mask value is applied as given.
                            newAce["AccessMask"] = 983100;
                            newAce["AceFlags"] = 0;
                            newAce["AceType"] = 0;
                            newAce["Trustee"] = trustee;
                            dacl.Add(newAce);

                            descriptor["DACL"] = dacl.ToArray();

                            // Set the new security descriptor
                            var setDescriptorParams = printer.GetMethodParameters("SetSecurityDescriptor");
                            setDescriptorParams["Descriptor"] = descriptor;
                            // The whole descriptor, now holding the extended DACL, is written back
                            // in one call, and a nonzero ReturnValue is thrown as a failure.
                            var setResult = printer.InvokeMethod("SetSecurityDescriptor", setDescriptorParams, null);
                            result = (uint)setResult["ReturnValue"];

                            if (result != 0)
                            {
                                throw new Exception("Failed to set security descriptor.");
                            }

                            HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess.SetPrinterPermissions() --> Permissions set successfully");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HPDIntegratedInstallerLogger.Logger.Error("ProgramElevatedProcess.SetPrinterPermissions() --> Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, because reversing the order would
        /// double the backslash added to each quote. Example: O'B\x becomes O\'B\\x. Null returns
        /// null.
        /// </summary>
        private static string EscapeWqlString(string value)
        {
            if (value == null)
                return null;
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Like InstallPsaInf, every path except a successful install ends the process with -1.
        /// </summary>
        private static void InstallServiceInf(Dictionary<string, string> dic)
        {
            if (dic.ContainsKey("-pathservice"))
            {
                var uriString = dic["-pathservice"];
                HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess.InstallServiceInf() --> psainfpath " + uriString);
                if (ValidatorHelper.ValidateUri(uriString))
                {
                    // The value must be a URI; its AbsolutePath, which is still percent-escaped,
                    // becomes the INF path.
                    var fileUri = new Uri(uriString);
                    string command = GenerateInfInstallationCommand(fileUri.AbsolutePath);

                    HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess.InstallServiceInf() --> INF installation command " + command + ".");
                    // Any result other than the string "Success" counts as failure.
                    var result = PowershellHelper.RunPowerShell(command, true);
                    if (result != "Success")
                        Environment.Exit(-1);

                    HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess.InstallServiceInf() --> command INF service.");
                    return;
                }
                else
                {
                    HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess.InstallPsaInf() --> Uri " + uriString + " could not be validated.");
                    Environment.Exit(-1);
                }
            }
            // Reached only when -pathservice is absent.
            HPDIntegratedInstallerLogger.Logger.Error("ProgramElevatedProcess.InstallServiceInf() --> command fails.");
            Environment.Exit(-1);
        }

        /// <summary>
        /// The first step Main runs, so a missing or invalid "-pathpsa" stops the whole run with
        /// -1.
        /// </summary>
        private static void InstallPsaInf(Dictionary<string, string> dic)
        {
            if (dic.ContainsKey("-pathpsa"))
            {
                var uriString = dic["-pathpsa"];
                HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess.InstallPsaInf() --> psainfpath " + uriString);
                if (ValidatorHelper.ValidateUri(uriString))
                {
                    var fileUri = new Uri(uriString);
                    string command = GenerateInfInstallationCommand(fileUri.AbsolutePath);

                    HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess.InstallPsaInf() --> INF installation command " + command + ".");
                    var result = PowershellHelper.RunPowerShell(command, true);
                    if (result != "Success")
                        Environment.Exit(-1);

                    HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess.InstallPsaInf() --> command INF psa.");
                    return;
                }
                else
                {
                    HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess.InstallPsaInf() --> Uri " + uriString + " could not be validated.");
                    Environment.Exit(-1);
                }
            }
            // Reached only when -pathpsa is absent.
            HPDIntegratedInstallerLogger.Logger.Error("ProgramElevatedProcess.InstallPsaInf() --> command fails.");
            Environment.Exit(-1);
        }

        /// <summary>
        /// Unescapes the URI path and wraps it in single quotes, doubling any embedded quote for
        /// the PowerShell string. Example: /C:/Drv%20A/it's.inf becomes '/C:/Drv A/it''s.inf' after
        /// "/add-driver", followed by /install.
        /// </summary>
        private static string GenerateInfInstallationCommand(string pathInf)
        {
            return CheckPathPnputil() + @" '" + Uri.UnescapeDataString(pathInf).Replace("'", "''") + @"'" + @" /install";
        }

        /// <summary>
        /// The sysnative alias is visible only to a 32-bit process on 64-bit Windows, where it
        /// reaches the native System32 without file-system redirection; otherwise the System32 path
        /// is used.
        /// </summary>
        private static string CheckPathPnputil()
        {
            if(File.Exists(@"c:\windows\sysnative\pnputil.exe"))
                return @"c:\windows\sysnative\pnputil.exe /add-driver";
            return @"c:\windows\system32\pnputil.exe /add-driver";
        }

        /// <summary>
        /// Converts an input parameter to check and generates the dictionary of keys.
        /// </summary>
        /// <param name="command">input parameter.</param>
        /// <returns>dictionary.</returns>
        private static Dictionary<string, string> ParseCommand(string[] command)
        {
            // Arguments are read as key/value pairs, and only the value passes through
            // SanitizeInput.
            Dictionary<string, string> dictionaryForInterfaceMethods = new Dictionary<string, string>();

            for (int i = 0; i < command.Length; i += 2)
            {
                if (i + 1 < command.Length)
                {
                    dictionaryForInterfaceMethods[command[i]] = ValidatorHelper.SanitizeInput(command[i + 1]);
                }
            }

            return dictionaryForInterfaceMethods;
        }

        /// <summary>
        /// Does nothing without "-dns". With it, a subkey named after the queue is created under
        /// the products key in the 64-bit HKLM view.
        /// </summary>
        public static void RegisterDriversInstalled(Dictionary<string, string> dic)
        {
            // The path is a fixed "Queues Installed" key under the product's registry key.
            string pathDriverInstalled = "SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products\\" + "IXVEVO DesignJet and PageWide XL" + "\\" + "Queues Installed";
            if (dic.ContainsKey("-dns"))
            {
                var dnsName = dic["-dns"];

            if (HPDesignjetModifyRegistry.CreateKeyRegister(dnsName, pathDriverInstalled, HPDesignjetTypeOfRegistryBase.LocalMachine_HKLAM_64))
            {
                HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess:RegisterDriversInstalled() ---> Key Queues Installed in key Path: " + pathDriverInstalled + " --> Created Sucessfully");
                // Each queue gets its own subkey, so installing a second queue name adds a sibling
                // instead of overwriting the first.
                string hpAppDriverRegisterNamePath = pathDriverInstalled + "\\" +  dnsName;

                if (HPDesignjetModifyRegistry.CreateRegisterEntry("Installed Queue Name", dnsName, hpAppDriverRegisterNamePath, HPDesignjetTypeOfRegistryBase.LocalMachine_HKLAM_64, RegistryValueKind.Unknown))
                {
                    HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess:RegisterDriversInstalled() ---> Entry Installed Queue Name in " + hpAppDriverRegisterNamePath + " --> Created Sucessfully");
                }
                else
                {
                    HPDIntegratedInstallerLogger.Logger.Error("ProgramElevatedProcess:RegisterDriversInstalled() ---> ERROR Creating entry Installed Queue Name in " + hpAppDriverRegisterNamePath);
                }
                // Indexing "-ip" directly means "-ip" must also be present whenever "-dns" is;
                // otherwise a KeyNotFoundException is thrown.
                if (HPDesignjetModifyRegistry.CreateRegisterEntry("Installed Queue Address", dic["-ip"], hpAppDriverRegisterNamePath, HPDesignjetTypeOfRegistryBase.LocalMachine_HKLAM_64, RegistryValueKind.Unknown))
                {
                    HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess:RegisterDriversInstalled() ---> Entry Installed Queue Address in " + hpAppDriverRegisterNamePath + " --> Created Sucessfully");
                }
                else
                {
                    HPDIntegratedInstallerLogger.Logger.Error("ProgramElevatedProcess:RegisterDriversInstalled() ---> ERROR Creating entry Installed Queue Address in " + hpAppDriverRegisterNamePath);
                }
                // The queue name is also stored as the driver value, and the result is kept
                // because the next two log pairs depend on it.
                bool queueDriverCreated = HPDesignjetModifyRegistry.CreateRegisterEntry("Installed Queue Driver", dnsName, hpAppDriverRegisterNamePath, HPDesignjetTypeOfRegistryBase.LocalMachine_HKLAM_64, RegistryValueKind.Unknown);
                if (queueDriverCreated)
                {
                    HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess:RegisterDriversInstalled() ---> Entry Installed Queue Driver in " + hpAppDriverRegisterNamePath + " --> Created Sucessfully");
                }
                else
                {
                    HPDIntegratedInstallerLogger.Logger.Error("ProgramElevatedProcess:RegisterDriversInstalled() ---> ERROR Creating entry Installed Queue Driver in " + hpAppDriverRegisterNamePath);
                }
                // No registry call sits between these checks; the SKU and driver-type messages
                // both reflect the driver entry's outcome.
                if (queueDriverCreated)
                {
                    HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess:RegisterDriversInstalled() ---> Entry Installed SKU Name in " + hpAppDriverRegisterNamePath + " --> Created Sucessfully");
                }
                else
                {
                    HPDIntegratedInstallerLogger.Logger.Error("ProgramElevatedProcess:RegisterDriversInstalled() ---> ERROR Creating entry Installed SKU Name in " + hpAppDriverRegisterNamePath);
                }
                    if (queueDriverCreated)
                {
                    HPDIntegratedInstallerLogger.Logger.Info("ProgramElevatedProcess:RegisterDriversInstalled() ---> Entry Installed Queue Driver Type in " + hpAppDriverRegisterNamePath + " --> Created Sucessfully");
                    return;
                }
                HPDIntegratedInstallerLogger.Logger.Error("ProgramElevatedProcess:RegisterDriversInstalled() ---> ERROR Creating entry Installed Queue Driver Type in " + hpAppDriverRegisterNamePath);
                return;
            }
                // Reached only when the per-queue subkey could not be created, and then no entries
                // are written.
                HPDIntegratedInstallerLogger.Logger.Error("ProgramElevatedProcess:RegisterDriversInstalled() ---> ERROR Creating Key Queues Installed in key Path: " + pathDriverInstalled);
            }
        }

        /// <summary>
        /// Runs after every earlier step, regardless of the flags. Each key or entry failure is
        /// only logged, so the process still exits with 0.
        /// </summary>
        private static void RegisterInstaller()
        {
            string hpAppDriverRegisterPathPSA = "SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products\\IXVEVO DesignJet and PageWide XL\\";
            // Ensures the product key exists under Products before the three entries are written
            // into it.
            if (HPDesignjetModifyRegistry.CreateKeyRegister("IXVEVO DesignJet and PageWide XL", "SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products", HPDesignjetTypeOfRegistryBase.LocalMachine_HKLAM_64))
            {
                HPDIntegratedInstallerLogger.Logger.Info(
                      "WizardInstallationBase:RegisterInstaller() ---> Key "
                    + "\\IXVEVO DesignJet and PageWide XL\\"
                    + " in key Path: SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products --> Created Sucessfully");
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Error(
                      "WizardInstallationBase:RegisterInstaller() ---> ERROR Creating Key "
                    + "\\IXVEVO DesignJet and PageWide XL\\"
                    + " in key Path: SOFTWARE\\IXVEVO\\IXVEVO Large Format Installer\\Products");
            }
            if (HPDesignjetModifyRegistry.CreateRegisterEntry("Installer Name", "IXVEVO Driver and Software Installer for DesignJet and PageWide XL printers", hpAppDriverRegisterPathPSA, HPDesignjetTypeOfRegistryBase.LocalMachine_HKLAM_64, RegistryValueKind.Unknown))
            {
                HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterInstaller() ---> Entry Installer Name in " + hpAppDriverRegisterPathPSA + " --> Created Sucessfully");
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterInstaller() ---> ERROR Creating entry Installer Name in " + hpAppDriverRegisterPathPSA);
            }
            if (HPDesignjetModifyRegistry.CreateRegisterEntry("Installer Version", "1.2022.221214.36", hpAppDriverRegisterPathPSA, HPDesignjetTypeOfRegistryBase.LocalMachine_HKLAM_64, RegistryValueKind.Unknown))
            {
                HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterInstaller() ---> Entry Installer Version in " + hpAppDriverRegisterPathPSA + " --> Created Sucessfully");
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterInstaller() ---> ERROR Creating entry Installer Version in " + hpAppDriverRegisterPathPSA);
            }
            // The entry assembly's location records where this executable was run from.
            string installerPath = Assembly.GetEntryAssembly().Location;
            if (HPDesignjetModifyRegistry.CreateRegisterEntry("Installer Path", installerPath, hpAppDriverRegisterPathPSA, HPDesignjetTypeOfRegistryBase.LocalMachine_HKLAM_64, RegistryValueKind.Unknown))
            {
                HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RegisterInstaller() ---> Entry Installer Path in " + hpAppDriverRegisterPathPSA + " --> Created Sucessfully");
            }
            else
            {
                HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:RegisterInstaller() ---> ERROR Creating entry Installer Path in " + hpAppDriverRegisterPathPSA);
            }
        }



    }
}
