/*
 * Runs the WPF App under the Visual Basic application framework so only one copy runs at a time.
 * The first launch creates and runs App, and later launches reach this instance's empty
 * next-instance handler.
 */
using Microsoft.VisualBasic.ApplicationServices;


using Application = System.Windows.Application;

using StartupEventArgs = Microsoft.VisualBasic.ApplicationServices.StartupEventArgs;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Helpers
{
    internal class SingleInstanceApplication : WindowsFormsApplicationBase
    {
        private App application;

        public SingleInstanceApplication()
        {
            IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            // First time _application is launched
            // Create main Application object
            application = new App();
            application.Run();
            // Run blocks until the WPF app exits, and returning false keeps the base class from
            // starting its own Windows Forms main loop.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
        }
    }
}
