/*
 * Drives the maintenance wizard: from the welcome step Next moves to the selection page, where the
 * user either starts printer discovery to add components or uninstalls chosen installed ones.
 * Start first fills InstalledComponents from the installation manager, then runs Uninstall at once
 * when the Uninstall parameter is set, or discovery when Silent is set. Uninstall copies the
 * selected installed components into the shared Components list and hands them to RunComponents
 * with the uninstall call, the uninstalling step and page, and a callback that picks the finish
 * page. Steps not handled here fall through to the base Next.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery;
using Com.Hp.Evraria.Lfp.Ins.Model.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Installation;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Properties;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.ViewModels
{
    /// <summary>
    /// Maintenance: after the welcome, the user adds components for a printer (the shared MI
    /// steps) or uninstalls installed ones. "-uninstall" uninstalls every installed component.
    /// </summary>
    public class WizardMaintenanceInstallationVM : WizardInstallationBase
    {
        public WizardMaintenanceInstallationVM(IDiscoveryManager discoveryManager)
            : base(discoveryManager)
        {
        }

        public ObservableCollection<InstallConfigurationBase> InstalledComponents { get; } = new ObservableCollection<InstallConfigurationBase>();

        public bool IsUninstallSelected { get; set; }

        /// <summary>
        /// Is only the negation of IsUninstallSelected, so the two choices can never both be true;
        /// setting this to true clears the uninstall choice.
        /// </summary>
        public bool IsAddSelected
        {
            get { return !IsUninstallSelected; }
            set { IsUninstallSelected = !value; }
        }

        protected override HPDIIOwnerVM Owner => HPDIIOwnerVM.WizardMaintenanceInstallationView;

        public override void Next()
        {
            switch (CurrentStep)
            {
                case HPDIIStepWizard.WelcomeStep1:
                    GoTo(HPDIIStepWizard.MISelectionOptionsStep1, Navigation.MaintenanceSelectionPage);
                    break;
                case HPDIIStepWizard.MISelectionOptionsStep1:
                    // The add path needs no selection check because discovery chooses the printer
                    // later. The uninstall path stops with a warning when no installed component
                    // is selected, and goes ahead only on Yes; on No the wizard stays on this
                    // step.
                    if (!IsUninstallSelected)
                    {
                        StartDiscovery();
                    }
                    else if (!InstalledComponents.Any(x => x.IsSelected))
                    {
                        Advice(Resources.litSelectComponentsToUninstall, HPDIIMessageBoxType.Warning);
                    }
                    else if (Advice(Resources.litUninstallationInformationMessage, HPDIIMessageBoxType.Warning, HPDIIButtonBoxType.YesNo))
                    {
                        Uninstall();
                    }

                    break;
                case HPDIIStepWizard.MIFinishedUninstallation:
                case HPDIIStepWizard.MIFinishedErrorUninstallation:
                    Close();
                    break;
                default:
                    base.Next();
                    break;
            }
        }

        protected override void Start()
        {
            // Filled before the parameter checks, so an Uninstall run started from here finds the
            // installed components in place.
            foreach (var component in InstallationComponents.Installed(InstallationManager))
            {
                InstalledComponents.Add(component);
            }

            // Uninstall wins over Silent when both parameters are set.
            if (Parameters.Uninstall)
            {
                Uninstall();
            }
            else if (Parameters.Silent)
            {
                StartDiscovery();
            }
        }

        private void Uninstall()
        {
            // Cleared so that the run holds only the installed components selected now, not
            // anything added earlier.
            Components.Clear();
            foreach (var component in InstalledComponents.Where(x => x.IsSelected))
            {
                Components.Add(component);
            }

            RunComponents(
                selected => InstallationManager.StartUninstallation(selected),
                HPDIIStepWizard.MIUninstallingStep1,
                Navigation.UninstallingComponentsPage,
                selected =>
                {
                    // With three components selected and two of them ready, this check fails and
                    // the error finish page is shown. The success page needs every component to be
                    // ready.
                    if (selected.All(x => x.IsReady))
                    {
                        GoTo(HPDIIStepWizard.MIFinishedUninstallation, Navigation.FinishedSuccessUninstallationPage);
                    }
                    else
                    {
                        GoTo(HPDIIStepWizard.MIFinishedErrorUninstallation, Navigation.FinishedCompletedUninstallationPage);
                    }

                    ClearHistory();
                });
        }
    }
}
