/*
 * Gives view models a loading overlay state: ShowLoading sets a message and raises the flag, and
 * HideLoading lowers the flag and clears the message. The fields become observable properties
 * through the MVVM toolkit, so bound pages update as they change.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Prinozo.POS.CheckIn.ViewModels.Base;

/// <summary>
/// Drives the pages' loading overlay (IsLoading, LoadingMessage).
/// </summary>
public abstract partial class BaseLoadingViewModel : BaseDisposableViewModel
{
    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private string _loadingMessage = string.Empty;

    protected void ShowLoading(string message)
    {
        // The message is set before the flag, so the overlay never appears with the previous text.
        LoadingMessage = message;
        IsLoading = true;
    }

    protected void HideLoading()
    {
        IsLoading = false;
        LoadingMessage = string.Empty;
    }
}
