/*
 * Sets out the contract the installation wizard's navigation controller meets. It exposes the
 * wizard's pages as read-only UserControl instances and holds a settable ParameterParser. It also
 * offers entry points that show the first-installation, maintenance, upgrade, error and lower
 * views, plus a message box that answers with a bool.
 */
using Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators;
using System.Windows.Controls;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces
{
    public interface INavigationController
    {
        /// <summary>
        /// The pages are typed only as UserControl, so callers can host any of them in WPF content
        /// without knowing the concrete page classes.
        /// </summary>
        UserControl WelcomePage { get; }
        UserControl DiscoveryPrintersPage { get; }
        UserControl DiscoveryNotFoundPage { get; }
        UserControl ComponentsToInstallPage { get; }
        UserControl SelectConnectionTypePage { get; }
        UserControl SelectInstallationTypePage { get; }
        UserControl InstallingComponentsPage { get; }
        UserControl FinishedInstallationPage { get; }
        UserControl FinishedPage { get; }
        UserControl MaintenanceSelectionPage { get; }
        UserControl ComponentsToUpgradePage { get; }
        UserControl StartUpgradeInstallation { get; }
        UserControl UninstallingComponentsPage { get; }
        UserControl UpgradingComponentsPage { get; }
        UserControl FinishedSuccessUninstallationPage { get; }
        UserControl FinishedCompletedUninstallationPage { get; }
        UserControl FinishedUpgradePage { get; }

        ParameterParser ParameterParser { get; set; }

        /// <summary>
        /// Each wizard entry point takes its own ParameterParser, even though the controller also
        /// exposes a settable ParameterParser property.
        /// </summary>
        void ShowWizardFirstInstallationView(ParameterParser parameterParser);
        void ShowWizardMaintenanceInstallationView(ParameterParser parameterParser);
        void ShowWizardUpgradeInstallationView(ParameterParser parameterParser);
        void ShowErrorInstallationView();
        void ShowLowerInstallationView();
        bool AdviceMessageBox(string message, string title, HPDIIMessageBoxType type, HPDIIButtonBoxType buttonType, HPDIIOwnerVM owner);
    }
}
