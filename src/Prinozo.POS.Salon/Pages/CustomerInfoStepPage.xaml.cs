/*
 * Hosts the customer-info step: the injected view model becomes the binding context, and each
 * appearance awaits its initialization, reapplies existing data, then focuses the phone entry.
 * Leaving the phone field runs the view model's formatting command.
 */
using Prinozo.POS.Salon.ViewModels;
using Microsoft.Maui.Controls;

namespace Prinozo.POS.Salon.Pages;

public partial class CustomerInfoStepPage : ContentPage
{
    private readonly CustomerInfoStepViewModel _viewModel;

    public CustomerInfoStepPage(CustomerInfoStepViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        BindingContext = _viewModel;
    }
    
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        
        await _viewModel.InitializeAsync();
        
        _viewModel.ApplyExistingData();
        
        // Focus phone entry
        if (PhoneEntry != null)
        {
            await Task.Delay(100);
            PhoneEntry.Focus();
        }
    }
    
    private void OnPhoneUnfocused(object? sender, FocusEventArgs e)
    {
        // Empty or whitespace-only phone text skips formatting; the command gets no parameter.
        if (sender is Entry entry && !string.IsNullOrWhiteSpace(entry.Text))
        {
            _viewModel.FormatPhoneNumberCommand.Execute(null);
        }
    }
}
