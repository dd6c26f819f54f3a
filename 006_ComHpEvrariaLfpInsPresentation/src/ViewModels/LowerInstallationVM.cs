using Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Properties;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.ViewModels
{
    /// <summary>
    /// The window shown when a newer version of the installer is installed; closing it ends the program.
    /// </summary>
    public class LowerInstallationVM
    {
        private readonly INavigationController navigationController;

        public LowerInstallationVM(INavigationController navigationController)
        {
            this.navigationController = navigationController;
        }

        public string Title => Resources.litNewerVersionInstalled;

        public string Message => Resources.litErrorLowerInstallation1;
    }
}
