namespace Com.Hp.Evraria.Lfp.Ins.Model.Utilities
{
    using Com.Hp.Evraria.Lfp.Ins.Model.Enumerators;
    using Com.Hp.Evraria.Lfp.Ins.Model.AppSettings;

    /// <summary>
    /// Contains all constants involved.
    /// </summary>
    public static class AppConstants
    {
        /// <summary>
        /// Localization Path
        /// </summary>
        public const string LocalizationPath = @"..\config\LocalizationFiles\";

        /// <summary>
        /// Installer Configuration File Path
        /// </summary>
        public const string ConfigFilePath = @"..\config\InstallerConfiguration.xml";

        /// <summary>
        /// The default folder path for Color ICC Profiles location.
        /// </summary>
        public const string DefaultIccProfilesPath = @"\spool\drivers\color";

        /// <summary>
        /// The Registry Key Path Apps and Driver Installed
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Designjet, Reviewed. It is OK")]
        public const string RegistryKeyPath = @"SOFTWARE\HP\HP Large Format Installer\Products";

        /// <summary>
        /// The Registry Key Path for HP
        /// </summary>
        public const string RegistryKeyPathToHP = @"SOFTWARE\HP";

        /// <summary>
        /// The Registry Key Path of the Installer
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Designjet, Reviewed. It is OK")]
        public const string RegistryKeyPathToHPInstaller = @"SOFTWARE\HP\HP Large Format Installer";

        /// <summary>
        /// The Registry Key of Software
        /// </summary>
        public const string RegistryKeyOfSoftware = @"SOFTWARE";

        /// <summary>
        /// The Registry Key Path of HP
        /// </summary>
        public const string RegistryKeyOfHP = @"HP";

        /// <summary>
        /// The Registry Printers Key Path
        /// </summary>
        public const string RegistryPrintersPath = @"SYSTEM\CurrentControlSet\Control\Print\Printers";

        /// <summary>
        /// The Registry Driver Key start path
        /// </summary>
        public const string RegistryDriverStartPath = @"SYSTEM\CurrentControlSet\Control\Print\Environments";

        /// <summary>
        /// The Registry Driver Key end path for V3 driver
        /// </summary>
        public const string RegistryDriverV3EndPath = @"Drivers\Version-3";

        /// <summary>
        /// The Registry Driver Key end path for V4 driver
        /// </summary>
        public const string RegistryDriverV4EndPath = @"Drivers\Version-4";

        /// <summary>
        /// The Drivers Folder Name Architecture 64 bits
        /// </summary>
        public const string DriversFolderArchitecture64Name = "Windows x64";

        /// <summary>
        /// The Drivers Folder Name Architecture 86 bits
        /// </summary>
        public const string DriversFolderArchitecture86Name = "Windows NT x86";

        /// <summary>
        /// The Name of Windows 7 Operating System
        /// </summary>
        public const string Win7 = "Win7";

        /// <summary>
        /// The Name of Window 8 or higher Operating System
        /// </summary>
        public const string Win8OrHigher = "Win8/10";

        /// <summary>
        /// The Dll Icc Profile Name
        /// </summary>
        public const string IccDllName = "IccDll";

        /// <summary>
        /// The Installer name
        /// </summary>
        public const string RegistryInstallerName = "Installer Name";

        /// <summary>
        /// The Installer version
        /// </summary>
        public const string RegistryInstallerVersion = "Installer Version";

        /// <summary>
        /// The Installer path
        /// </summary>
        public const string RegistryInstallerPath = "Installer Path";

        /// <summary>
        /// The Key of Queues Installed
        /// </summary>
        public const string RegistryKeyQueuesInstalled = "Queues Installed";

        /// <summary>
        /// The Key of Apps Installed
        /// </summary>
        public const string RegistryKeyAppInstalled = "Apps Installed";

        /// <summary>
        /// The Key of Icc Profiles Installed
        /// </summary>
        public const string RegistryKeyIccProfilesInstalled = "Icc Profiles Installed";

        /// <summary>
        /// The App Id Key
        /// </summary>
        public const string RegistryAppId = "App Id";

        /// <summary>
        /// The App Installed Version Key
        /// </summary>
        public const string RegistryAppVersion = "App Version";

        /// <summary>
        /// The Driver Installed Version Key
        /// </summary>
        public const string RegistryDriverInstallerVersion = "DriverVersion";

        /// <summary>
        /// Paper list version key path
        /// </summary>
        public const string RegistryPaperListVersion = "Paper list version";

        /// <summary>
        /// The App Installed ProductUUID
        /// </summary>
        public const string RegistryAppProductUUID = "App Product UUID";

        /// <summary>
        /// The App Registry path
        /// </summary>
        public const string RegistryAppRegistryPath = "App Registry Path";

        /// <summary>
        /// The Key of Name in Installed Driver
        /// </summary>
        public const string RegistryQueueName = "Installed Queue Name";

        /// <summary>
        /// The Key of IP Address in Installed Driver
        /// </summary>
        public const string RegistryQueueAddress = "Installed Queue Address";

        /// <summary>
        /// The Key of Driver Version in Installed Driver
        /// </summary>
        public const string RegistryQueueDriver = "Installed Queue Driver";

        /// <summary>
        /// The Key of Driver Type in Installed Driver
        /// </summary>
        public const string RegistryQueueDriverType = "Installed Queue Driver Type";

        /// <summary>
        /// The Key of SKU in Installed Driver
        /// </summary>
        public const string RegistrySKUName = "Installed SKU Name";

        /// <summary>
        /// The Key for App Center Key
        /// </summary>
        public const string RegistryAppCenterKey = "HP Applications Center";

        /// <summary>
        /// The Key for Icc Sync Service
        /// </summary>
        public const string RegistryAppIccSyncServiceKey = "HP Icc Sync Service";

        /// <summary>
        /// Contains the Application Center Id
        /// </summary>
        public const string AppCenterId = "AppCenter";

        /// <summary>
        /// Contains the Icc Service Id
        /// </summary>
        public const string IccServicerId = "IccService";

        /// <summary>
        /// The Parameters for the driver Process
        /// </summary>
        public const string ArgumentsInstallProcess = @"/S /v/qn";

        /// <summary>
        /// Silent options install the HPSA inf optins (silent-accept-EULA)
        /// </summary>
        public const string ArgumentsInstallHpsaSilent = @"-s -a -s";

        /// <summary>
        /// The Verb for the driver Process
        /// </summary>
        public const string VerbsInstallProcess = @"runas";

        /// <summary>
        /// The value by default is all is unknown
        /// </summary>
        public const string UnknownDashes = @"-";

        /// <summary>
        /// The Auxiliar folder for the installation.
        /// </summary>
        public const string AuxFolderInstallation = "HP_Designjet_Installer";

        /// <summary>
        /// Component name for registry entries.
        /// </summary>
        public const string LargeFormatInstallerName = "HP Large Format Installer";

        /// <summary>
        /// The App Installer name
        /// </summary>
        public const string AppInstallerName = "Driver Installer";

        /// <summary>
        /// Machan Details Div Id
        /// </summary>
        public const string MachanDetailsId = "litMachanDetails";

        /// <summary>
        /// HPSA Details Div Id
        /// </summary>
        public const string HPSADetailsId = "litHPSADetails";

        /// <summary>
        /// SmartApp Details Div ID
        /// </summary>
        public const string SmartAppDetailsId = "litSmartAppDetails";

        /// <summary>
        /// Contains copy right, place from here
        /// </summary>
        public const string CopyrightHP = "© Copyright 2024 HP Development Company, L.P.";
    }
}
