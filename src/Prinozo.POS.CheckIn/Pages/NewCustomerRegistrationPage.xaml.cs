/*
 * Shows the new-customer registration form, binding it to the view model passed to the
 * constructor, and focuses the first-name entry each time the page appears.
 */
using Prinozo.POS.CheckIn.ViewModels;

namespace Prinozo.POS.CheckIn.Pages;

public partial class NewCustomerRegistrationPage : ContentPage
{
    private readonly NewCustomerRegistrationViewModel _viewModel;

    public NewCustomerRegistrationPage(NewCustomerRegistrationViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Focus the first name entry
        FirstNameEntry.Focus();
    }
}
