namespace Prinozo.POS.Salon.ViewModels;

/// <summary>
/// Backs the app's shell: the flyout header (store and user) and the flyout entries that open the
/// pages no section routes to.
/// </summary>
public partial class ShellViewModel : ObservableObject
{
    [ObservableProperty]
    private string storeName = Preferences.Default.Get("CurrentStoreName", string.Empty);

    [ObservableProperty]
    private string userName = Preferences.Default.Get("CurrentUserName", string.Empty);

    [RelayCommand]
    private Task OpenPage(string route) => Shell.Current.GoToAsync(route);
}
