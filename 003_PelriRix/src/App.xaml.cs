/*
 * On the window's first activation only, tells the main window whether the command line contains
 * "-DontShowAgain".
 */
using System;
using System.Linq;
using System.Windows;

namespace PelriRix;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        // The handler runs on every activation, so this flag limits it to one pass.
        var evaluated = false;
        Activated += (o, eArgs) =>
        {
            if (evaluated) return;
            var window = (ICustomWindow)MainWindow;
            window.SetIsDontShowAgain(e.Args.Contains("-DontShowAgain"));
            evaluated = true;
        };
    }
}
