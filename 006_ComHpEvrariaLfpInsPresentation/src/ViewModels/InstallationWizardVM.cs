/*
 * Declares the plain enumerations shared by the installation wizard view models. They have no
 * Flags attribute, so each value stands for exactly one choice.
 */
namespace Com.Hp.Evraria.Lfp.Ins.Presentation.ViewModels
{
    public enum HPDIIMaintenanceComponentsToInstall
    {
        Apps,
        Drivers,
        IccProfiles,
        /// <summary>
        /// All is its own value, not a combination of the members above it.
        /// </summary>
        All
    }

    public enum HPDIIInstallationProcess
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so inserting one renumbers
        /// every member after it.
        /// </summary>
        LaunchDiscoverPrinters,
        LaunchInstallation,
        LaunchUpgrade,
        LaunchUninstallation,

        LaunchComponentsToInstall,
        LaunchComponentsToUpgrade,
        LaunchComponentsToUninstall,

        LaunchCheckAnyAppsToInstall,
        LaunchPrinterInstallation,
        LaunchDriversToInstall,
        LaunchAppsToInstall

    }

    public enum DriverType
    {
        V3,
        V4,
        PSA
    }

    public enum ElementType
    {
        Driver,
        App,
        Icc
    }

    public enum DescriptionType
    {
        Title,
        ShortDescription,
        LongDescription
    }
}
