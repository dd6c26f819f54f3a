/*
 * Holds the download percentage and raises PropertyChanged on every set; the main window uses it
 * as DataContext and hands it to the downloader.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PelriRix.ViewModels.Interfaces;

namespace PelriRix.ViewModels;

public class MainWindowViewModel : IMainWindowViewModel, INotifyPropertyChanged
{
    private int _downloadPercentage = 0;
    public int CurrentPercentageDownloaded
    {
        get => _downloadPercentage;
        set
        {
            // No equality check, so setting the same value still notifies.
            _downloadPercentage = value;
            OnPropertyChanged(nameof(CurrentPercentageDownloaded));
        } 
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }
}
