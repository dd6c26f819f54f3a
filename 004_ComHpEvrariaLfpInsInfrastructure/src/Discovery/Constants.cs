/*
 * Shared constants for printer discovery and installation: communication-mode labels, timeouts,
 * Windows registry key paths and value names, and command-line fragments for certificate, driver,
 * MSIX package and printer operations. Most command fragments end just before their argument, so a
 * path or name is appended after them.
 */
namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery
{
    public static class Constants
    {
        //Communication Mode Value
        public const string LEDMCommunicationMode = "LEDMCapPrinter";
        public const string XDMCommunicationMode = "XDMCapPrinter";
        public const string SNMPCommunicationMode = "SNMPCapPrinter";

        public const string UnknownDashes = "-";

        public const int DeviceUpdateTimeout = 3000000;

        public const int DeviceInstallTimeout = 3000;

        public const string System32Value = "SYSTEM32";
        public const string Architecture32BitsValue = "x86";
        public const string Architecture64BitsValue = "x64";
        public const string ArchitectureAllValue = "All";
        public const string ResourcesPath = "/Resources/Images/";

        /// <summary>
        /// Windows keeps one subkey per installed program under this key, and the value names that
        /// follow are read from such a subkey.
        /// </summary>
        public const string RegistryAppPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        public const string DisplayNameRegistryEntry = "DisplayName";
        public const string DisplayVersionRegistryEntry = "DisplayVersion";
        public const string UninstallStringRegistryEntry = "UninstallString";
        public const string QuietUninstallStringRegistryEntry = "QuietUninstallString";
        public const string IntegratedInstallationStringRegistryEntry = "InstallerType";
        /// <summary>
        /// ShellExecute verb that starts the process elevated.
        /// </summary>
        public const string VerbsInstallProcess = "runas";
        /// <summary>
        /// Combined with an architecture folder and a driver version path, e.g.
        /// Environments\Windows x64\Drivers\Version-3.
        /// </summary>
        public const string RegistryDriverStartPath = @"SYSTEM\CurrentControlSet\Control\Print\Environments";
        public const string RegistryDriverV3EndPath = @"Drivers\Version-3";
        public const string RegistryDriverV4EndPath = @"Drivers\Version-4";
        public const string DriversFolderArchitecture64Name = "Windows x64";
        public const string DriversFolderArchitecture86Name = "Windows NT x86";
        public const string RegistryDriverInstallerVersion = "DriverVersion";

        //Commands
        public const string CertInstallationCommand = "Import-Certificate -FilePath";
        /// <summary>
        /// Goes after the certificate path; the escaped backslashes give
        /// Cert:\LocalMachine\TrustedPeople.
        /// </summary>
        public const string CertInstallationPostCommand = "-CertStoreLocation 'Cert:\\LocalMachine\\TrustedPeople'";

        /// <summary>
        /// The sysnative alias lets a 32-bit process reach the 64-bit System32 past WOW64
        /// redirection, while the line below uses the plain path.
        /// </summary>
        public const string PnpUtilsAddDriver = @"c:\windows\sysnative\pnputil.exe /add-driver";
        public const string PnpUtilsAddDriverSys32 = @"c:\windows\system32\pnputil.exe /add-driver";
        public const string PnpInstallCommand = "/install";

        public const string InstallMsixCommand = "Add-AppxPackage -ForceApplicationShutdown -Path";
        public const string InstallDepencencyMsixCommand = "Add-AppxPackage -ForceApplicationShutdown -Path";
        /// <summary>
        /// The trailing space lets the package full name be appended directly.
        /// </summary>
        public const string UninstallMsixCommand = "Remove-AppxPackage -AllUsers -Package ";

        //Printer Commands
        public const string commandAddIPPPrinter = "Add-Printer -IppURL ";
        /// <summary>
        /// A rename is this prefix, the old name, the -NewName fragment and the new name; the
        /// fragment carries its own surrounding spaces.
        /// </summary>
        public const string commandRenamePrinter = "Rename-Printer -Name ";
        public const string commandRenamePrinterNewName = " -NewName ";

        //UMS relative data
        public const string psaDependenciesPath = @"Dependencies\x64";

        /// <summary>
        /// Writes DWORD PreferIPP = 1 under the USB Monitor key, and /f overwrites any existing
        /// value without prompting.
        /// </summary>
        public const string IppOverUsbCommand = @"reg add ""HKLM\System\CurrentControlSet\Control\Print\Monitors\USB Monitor"" /f /v PreferIPP /t REG_DWORD /d 1";

        public const string packagePsaFullName = "BD7E993C.HPPSAControl_24.1.9.0_x64__922sw8z9z7n5w";
        /// <summary>
        /// Two further MSIX package full names, kept apart from the current one above.
        /// </summary>
        public static readonly string[] packagePsaFullNameOld = new[] {"BD7E993C.HPPSAControl_24.1.2.738_x64__1c22kpy4k1w1c", "BD7E993C.HPPSAControl_24.1.2.738_x64__y6yxjc779ngca" };

    }
}
