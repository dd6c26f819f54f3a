using Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Properties;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.ViewModels
{
    /// <summary>
    /// The window shown when the operating system is not supported; closing it ends the program.
    /// </summary>
    public class ErrorInstallationVM
    {
        private readonly INavigationController navigationController;

        public ErrorInstallationVM(INavigationController navigationController)
        {
            this.navigationController = navigationController;
        }

        public string Title => Resources.litUnssuportedOS;

        public string Message => Resources.litUnssuportedOSComment;
    }
}
