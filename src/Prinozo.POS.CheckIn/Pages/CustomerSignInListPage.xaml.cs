/*
 * Shows today's waitlist page, bound to its view model, and reloads the list every time the page
 * appears; the back button pops one level off the Shell navigation stack.
 */
using Prinozo.POS.CheckIn.ViewModels;

namespace Prinozo.POS.CheckIn.Pages;

/// <summary>
/// Today's waitlist: pending sign-ins, oldest first, numbered.
/// </summary>
public partial class CustomerSignInListPage : ContentPage
{
    private readonly CustomerSignInListViewModel _viewModel;

    public CustomerSignInListPage(CustomerSignInListViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, not just the first, so returning to the page refreshes the
        // waitlist.
        await _viewModel.LoadWaitlistAsync();
    }

    private async void OnBackClicked(object? sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
    }
}
