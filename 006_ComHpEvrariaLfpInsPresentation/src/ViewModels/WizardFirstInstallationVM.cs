using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery;
using Com.Hp.Evraria.Lfp.Ins.Model.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.ViewModels
{
    /// <summary>
    /// First installation: welcome, then the shared steps from the discovery of the printer to the
    /// result (FI steps). A silent run starts discovering at once.
    /// </summary>
    public class WizardFirstInstallationVM : WizardInstallationBase
    {
        public WizardFirstInstallationVM(IDiscoveryManager discoveryManager)
            : base(discoveryManager)
        {
        }

        protected override HPDIIOwnerVM Owner => HPDIIOwnerVM.WizardFirstInstallationView;

        public override void Next()
        {
            if (CurrentStep == HPDIIStepWizard.WelcomeStep1)
            {
                StartDiscovery();
            }
            else
            {
                base.Next();
            }
        }

        protected override void Start()
        {
            if (Parameters.Silent)
            {
                StartDiscovery();
            }
        }
    }
}
