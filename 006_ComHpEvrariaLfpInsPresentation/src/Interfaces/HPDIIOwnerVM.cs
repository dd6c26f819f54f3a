/*
 * Selects which wizard window owns a message box in OpenMessageBox.
 */
namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces
{
    public enum HPDIIOwnerVM
    {
        WizardFirstInstallationView,
        WizardMaintenanceInstallationView,
        WizardUpgradeInstallationView
    }
}
