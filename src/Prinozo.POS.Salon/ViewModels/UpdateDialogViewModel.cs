/*
 * Drives the update prompt. UpdateAsync switches to a downloading state and awaits
 * IVersionService. When that finishes, it sets progress to full and closes through CloseAction. On
 * failure it leaves the downloading state and shows the error in an alert, keeping the dialog open
 * so the user can retry or cancel.
 */
namespace Prinozo.POS.Salon.ViewModels;

/// <summary>The update prompt: downloads and installs the newer version, or closes.</summary>
public partial class UpdateDialogViewModel : ObservableObject
{
    private readonly IVersionService _versionService;
    private readonly IDialogService _dialogService;

    [ObservableProperty] private string updateMessage = "A new version of the app is available.";
    [ObservableProperty] private double downloadProgress;
    [ObservableProperty] private bool isDownloading;
    [ObservableProperty] private string progressText = string.Empty;

    /// <summary>Closes the dialog (the popup holding it sets this).</summary>
    public Action? CloseAction { get; set; }

    public UpdateDialogViewModel(IVersionService versionService, IDialogService dialogService)
    {
        _versionService = versionService;
        _dialogService = dialogService;
    }

    [RelayCommand]
    private async Task UpdateAsync()
    {
        IsDownloading = true;
        ProgressText = "Downloading the update...";
        try
        {
            await _versionService.DownloadAndInstallUpdateAsync();
            // DownloadProgress moves from 0 to 1 in one step, because nothing reports progress
            // while the await is pending.
            DownloadProgress = 1;
            ProgressText = "Installing...";
            CloseAction?.Invoke();
        }
        catch (Exception ex)
        {
            // This is reset before the alert so the buttons show the idle state while the message
            // is up.
            IsDownloading = false;
            await _dialogService.ShowAlertAsync(ex.Message, "Update");
        }
    }

    [RelayCommand]
    private void Cancel() => CloseAction?.Invoke();
}
