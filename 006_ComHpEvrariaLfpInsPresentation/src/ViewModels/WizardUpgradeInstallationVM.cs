/*
 * Drives the upgrade wizard through the welcome, start-upgrade and components-to-upgrade pages,
 * then runs the upgrade and shows the finished page, where Next closes the window. Start fills the
 * shared Components list with what InstallationComponents.ToUpgrade reports, and a silent run goes
 * straight to Upgrade without any page. Upgrade gives RunComponents a delegate that starts the
 * download and then the upgrade for the same selection, together with the upgrading step and page
 * and a callback that moves to the finished step.
 */
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery;
using Com.Hp.Evraria.Lfp.Ins.Model.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Installation;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.ViewModels
{
    /// <summary>
    /// Upgrade: the installed components with a newer version in the configuration are chosen,
    /// downloaded when they are apps, and upgraded (UI steps). A silent run upgrades them all.
    /// </summary>
    public class WizardUpgradeInstallationVM : WizardInstallationBase
    {
        public WizardUpgradeInstallationVM(IDiscoveryManager discoveryManager)
            : base(discoveryManager)
        {
        }

        protected override HPDIIOwnerVM Owner => HPDIIOwnerVM.WizardUpgradeInstallationView;

        public override void Next()
        {
            // There is no default branch, so Next on any other step, such as the upgrading step,
            // does nothing.
            switch (CurrentStep)
            {
                case HPDIIStepWizard.WelcomeStep1:
                    GoTo(HPDIIStepWizard.UIStartUpgradeStep1, Navigation.StartUpgradeInstallation);
                    break;
                case HPDIIStepWizard.UIStartUpgradeStep1:
                    GoTo(HPDIIStepWizard.UIComponentsToUpgradeStep1, Navigation.ComponentsToUpgradePage);
                    break;
                case HPDIIStepWizard.UIComponentsToUpgradeStep1:
                    Upgrade();
                    break;
                case HPDIIStepWizard.UIFinishedUpgradeStep1:
                    Close();
                    break;
            }
        }

        protected override void Start()
        {
            foreach (var component in InstallationComponents.ToUpgrade(InstallationManager))
            {
                Components.Add(component);
            }

            if (Parameters.Silent)
            {
                Upgrade();
            }
        }

        private void Upgrade()
        {
            RunComponents(
                selected =>
                {
                    // The download is started first. Only the upgrade call's result is returned to
                    // RunComponents.
                    InstallationManager.StartDownload(selected);
                    return InstallationManager.StartUpgrade(selected);
                },
                HPDIIStepWizard.UIUpgradingComponentsStep1,
                Navigation.UpgradingComponentsPage,
                selected => GoTo(HPDIIStepWizard.UIFinishedUpgradeStep1, Navigation.FinishedUpgradePage));
        }
    }
}
