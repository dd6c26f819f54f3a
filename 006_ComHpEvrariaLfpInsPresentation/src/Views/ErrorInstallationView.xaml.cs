using System.Windows;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Views
{
    /// <summary>
    /// Tells that the operating system is not supported.
    /// </summary>
    public partial class ErrorInstallationView : Window
    {
        public ErrorInstallationView()
        {
            InitializeComponent();
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
