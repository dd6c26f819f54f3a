using System.Windows;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Views
{
    /// <summary>
    /// Tells that a newer version of the installer is installed.
    /// </summary>
    public partial class LowerInstallationView : Window
    {
        public LowerInstallationView()
        {
            InitializeComponent();
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
