/*
 * Drives a two-step download-and-install window. The constructor joins a view model, an HTTP
 * wrapper, a downloader and an installer into a DownloaderModel, then loads localized strings. The
 * install button, or the first link inside UnableText, runs the download and then the install on a
 * thread-pool thread. Between the two steps the dispatcher switches the screen to step 2. A
 * failure in either step shows the error panel, and success ends the process. The "don't show
 * again" checkbox creates or deletes a marker file under local application data.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection.Metadata.Ecma335;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using PelriRix.Model;
using PelriRix.Model.Interfaces;
using PelriRix.Model.Wrappers;
using PelriRix.ViewModels;

namespace PelriRix;

/// <summary>
///     Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : ICustomWindow
{
    public bool IsDontShowAgain
    {
        // Maps to the checkbox's visibility, not its checked state; false uses Hidden, so the
        // checkbox keeps its layout space.
        get => CheckDontShowAgain.Visibility == Visibility.Visible;
        set => CheckDontShowAgain.Visibility = value ? Visibility.Visible : Visibility.Hidden;
    }

    /// <summary>
    /// Marker file whose presence records the checkbox state; its parent folder is created before
    /// writing.
    /// </summary>
    private readonly string path = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "hp", "hpclkdrvawr");

    public MainWindow()
    {
        InitializeComponent();
        viewModel = new MainWindowViewModel();

        var httpWrapper = new HttpGetWrapper();
        var installer = new ClickInstaller();
        var downloader = new ClickDownloader(httpWrapper, viewModel);

        Model = new DownloaderModel(installer, downloader);
        Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentUICulture;
        // Strings come from the assembly's PelriRix.Properties.Resources tables for the current UI
        // culture.
        resourceManager = new ResourceManager("PelriRix.Properties.Resources", typeof(MainWindow).Assembly);
        

        DataContext = viewModel;
        StepsText.Text = string.Format(resourceManager.GetString("STR_STEP"), "1");
        // The XAML text of UnableText is read as a template with {0} and {1} markers before its
        // inlines are rebuilt.
        var unableText = UnableText.Text;
        UnableText.Inlines.Clear();
        FormatUnableText(unableText, new[] { "{0}", "{1}" });
    }

    public MainWindowViewModel viewModel { get; }
    private readonly IDownloaderModel Model;
    private ResourceManager resourceManager;

    /// <summary>
    /// Splitting drops the markers. In order, each empty piece becomes the install link, then the
    /// support link. Every other piece becomes a plain Run. For example, "{0} or {1}" splits to "",
    /// " or ", "" and gives link, run, link.
    /// </summary>
    private void FormatUnableText(string text, string[] delimiters)
    {
        var phase = 0;
        var arrSplit = text.Split(delimiters, StringSplitOptions.None);
        foreach (var s in arrSplit)
            if (s == string.Empty && phase == 0)
            {
                var hyp = new Hyperlink(new Run(resourceManager.GetString("STR_UNABLE_INSTALL_SUB_TEXT_1")));
                // Reuses the install button's handler, so this link starts the same
                // download-and-install.
                hyp.Click += InstallButton_OnClick;
                UnableText.Inlines.Add(hyp);
                phase++;
            }
            else if (s == string.Empty && phase == 1)
            {
                var hyp = new Hyperlink(new Run(resourceManager.GetString("STR_UNABLE_INSTALL_SUB_TEXT_3")))
                {
                    NavigateUri = new Uri("https://support.vendor.example/drivers/click-printing-software/15550865")
                };
                // A Hyperlink in a plain Window does not navigate by itself, so the URI is opened
                // through the shell.
                hyp.RequestNavigate += (sender, e) =>
                    Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) {UseShellExecute = true});
                UnableText.Inlines.Add(hyp);
                phase++;
            }
            else
            {
                UnableText.Inlines.Add(new Run(s));
            }
    }

    private void DataWindow_Closing(object? sender, CancelEventArgs e)
    {
    }

    private void ButtonClose_OnClick(object? sender, RoutedEventArgs e)
    {
        // Ends the whole application, not only this window.
        Application.Current.Shutdown();
    }

    private void ButtonMinimize_OnClick(object? sender, RoutedEventArgs e)
    {
        this.WindowState = WindowState.Minimized;
    }

    private void InstallButton_OnClick(object? sender, RoutedEventArgs e)
    {
        // Wrapped so the worker below can call it; CallError moves to the UI thread itself.
        var error = new Action(CallError);
        ErrorPanel.Visibility = Visibility.Collapsed;
        ButtonDock.Visibility = Visibility.Collapsed;
        DownloadPanel.Visibility = Visibility.Visible;
        DownloadingText.Text = resourceManager.GetString("STR_DOWNLOADING");
        StepsText.Text = string.Format(resourceManager.GetString("STR_STEP") ?? string.Empty, "1");
        ProgressBarDownloading.IsIndeterminate = false;
        // Reset before each attempt so the bar starts from empty.
        viewModel.CurrentPercentageDownloaded = 0;
        // DownloadClick and InstallClick run off the UI thread so the window stays responsive; UI
        // changes go back through the dispatcher.
        ThreadPool.QueueUserWorkItem(_ =>
        {
            var res = Model.DownloadClick();
            if (!res)
            {
                error();
                return;
            }

            // BeginInvoke does not wait, so the install may begin before this text appears.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ProgressBarDownloading.IsIndeterminate = true;
                DownloadingText.Text = resourceManager.GetString("STR_INSTALLING");
                StepsText.Text = string.Format(resourceManager.GetString("STR_STEP"), "2");
            }));

            res = Model.InstallClick();
            if (!res)
            {
                error();
                return;
            }

            // Ends the process right after a successful install, without the normal window close.
            Environment.Exit(0);
        });
    }

    private void CallError()
    {
        // Called from the thread-pool worker, so the panel changes are marshalled to the UI
        // thread.
        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
        {
            ErrorPanel.Visibility = Visibility.Visible;
            // ButtonDock stays collapsed, so the install button is not shown again.
            DownloadPanel.Visibility = Visibility.Collapsed;
        }));
    }

    private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        // DragMove needs the left button held down and throws otherwise.
        if (e.ChangedButton == MouseButton.Left) DragMove();
    }

    private void NotNowButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void LearnMore_Click(object sender, RoutedEventArgs e)
    {
        var url = "https://www.vendor.example/go/click";
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }   

    public void SetIsDontShowAgain(bool isDontShowAgain)
    {
        // Called once by App on the first activation.
        IsDontShowAgain = isDontShowAgain;
    }

    private void CheckDontShowAgain_OnChecked(object sender, RoutedEventArgs e)
    {
        // File.Create does not create missing folders, so the folder is made first; this does
        // nothing if it exists.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // File.Create returns an open stream and truncates any existing file; closing it leaves an
        // empty, unlocked marker.
        File.Create(path).Close();
    }

    private void CheckDontShowAgain_OnUnchecked(object sender, RoutedEventArgs e)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
            
            Console.WriteLine("File deleted successfully.");
        }
        else
        {
            Console.WriteLine("File not found.");
        }
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // Forces the normal state once loaded, whatever state the window began in.
        WindowState = WindowState.Normal;
    }
}
