using System.Windows;
using Com.Hp.Evraria.Lfp.Ins.Presentation.ViewModels;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Views
{
    /// <summary>
    /// The installer's message box; a button records the answer in the view model and closes it.
    /// </summary>
    public partial class InstallerMessageBoxView : Window
    {
        private readonly InstallerMessageBoxVM viewModel;

        public InstallerMessageBoxView(InstallerMessageBoxVM viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }

        private void OnPositive(object sender, RoutedEventArgs e)
        {
            viewModel.Accept();
            Close();
        }

        private void OnNegative(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
