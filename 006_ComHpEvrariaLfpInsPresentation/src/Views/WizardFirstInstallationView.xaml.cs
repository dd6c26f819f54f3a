/*
 * Code-behind of the first-installation window. The Back, Next and Cancel button handlers only
 * forward to the matching methods of the wizard view model passed in, and that view model holds
 * all step and navigation state.
 */
using System.Windows;
using Com.Hp.Evraria.Lfp.Ins.Presentation.ViewModels;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Views
{
    /// <summary>
    /// The first installation window: shows the view model's current page and the wizard's buttons.
    /// </summary>
    public partial class WizardFirstInstallationView : Window
    {
        private readonly WizardInstallationBase viewModel;

        /// <summary>
        /// Any WizardInstallationBase is accepted, and Next then runs that subclass's own step
        /// switch.
        /// </summary>
        public WizardFirstInstallationView(WizardInstallationBase viewModel)
        {
            this.viewModel = viewModel;
            InitializeComponent();
        }

        private void OnBack(object sender, RoutedEventArgs e)
        {
            viewModel.Back();
        }

        private void OnNext(object sender, RoutedEventArgs e)
        {
            viewModel.Next();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            viewModel.Cancel();
        }
    }
}
