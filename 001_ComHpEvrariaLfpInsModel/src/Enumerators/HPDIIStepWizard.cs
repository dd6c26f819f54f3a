/*
 * Names the steps of a wizard for installing, uninstalling and upgrading. Unknown is zero and
 * every other step takes its number from its position.
 */
namespace Com.Hp.Evraria.Lfp.Ins.Model.Enumerators
{
    /// <summary>
    /// This is a global enumerator that contemplates the steps for install/Uninstall apps or drivers.
    /// </summary>
    public enum HPDIIStepWizard
    {
        /// <summary>
        /// Zero is also the default of an unset field of this type, so a step that was never
        /// assigned reads as Unknown.
        /// </summary>
        Unknown = 0,
        
        /// <summary>
        /// Only Unknown has an explicit value, so this is 1 and WelcomeStep2 is 2; inserting or
        /// reordering a member renumbers every member after it.
        /// </summary>
        WelcomeStep1,

        WelcomeStep2,

        MISelectionOptionsStep1,

        MISelectionOptionsStep2,

        MIDiscoveryNotFound,

        MISelectConnectionTypeStep1,

        MIDiscoveryPrintersStep1,

        MIDiscoveryPrintersStep2,

        MIDiscoveryPrintersUsbStep1,

        MIDiscoveryPrintersUsbStep2,

        MIDeleteOptionsSelected,

        MIAppsToInstallStep1,

        MIAppsToInstallStep2,

        MISelectInstallationTypeStep1,

        MISelectInstallationTypeStep2,

        MIComponentsToInstallStep1,

        MIInstallingComponentsStep1,

        MIFinishedInstallationStep1,

        MIFinishedStep,

        MIDiscoveryOnePrinterByIpStep1,

        MIDiscoveryOnePrinterByIpStep2,

        MIDiscoveryPrintersFromHelpMeStep1,

        FIDiscoveryPrintersStep1,

        FIDiscoveryPrintersStep2,

        FIDiscoveryPrintersUsbStep1,

        FIDiscoveryPrintersUsbStep2,

        FIDiscoveryNotFound,

        FISelectInstallationTypeStep1,

        FISelectInstallationTypeStep2,

        FIComponentsToInstallStep1,

        FISelectConnectionTypeStep1,

        FIDiscoveryOnePrinterByIpStep1,

        FIDiscoveryOnePrinterByIpStep2,

        FIDiscoveryPrintersFromHelpMeStep1,

        FIInstallingComponentsStep1,

        FIFinishedInstallationStep1,

        FIFinishedStep,

        FIFinishedPublicityStep,

        FIFinishedServicesStep,

        /// <summary>
        /// MI members resume here at 40 after the FI block, so the MI steps do not form one
        /// contiguous numeric range.
        /// </summary>
        MIUninstallingStep1,

        MIUninstallingStep2,

        MIFinishedUninstallation,

        MIFinishedErrorUninstallation,

        UIStartUpgradeStep1,

        UIComponentsToUpgradeStep1,

        UIComponentsToUpgradeStep2,

        UIUpgradingComponentsStep1,

        /// <summary>
        /// As the 48th member after Unknown, this has the value 48, the largest in the enum.
        /// </summary>
        UIFinishedUpgradeStep1
    }
}
