/*
 * Binds an injected view model as the page's binding context, and initializes it each time the
 * page appears before reapplying earlier choices. It also turns checked radio buttons into the
 * view model's any-staff or specific-staff selection commands.
 */
using Prinozo.POS.Salon.ViewModels;
using Prinozo.DataModels.Dto;
using Microsoft.Maui.Controls;

namespace Prinozo.POS.Salon.Pages;

public partial class DateStaffSelectionStepPage : ContentPage
{
    private readonly DateStaffSelectionStepViewModel _viewModel;

    public DateStaffSelectionStepPage(DateStaffSelectionStepViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        BindingContext = _viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Awaited so that existing selections are applied only after initialization finishes.
        await _viewModel.InitializeAsync();
        _viewModel.ApplyExistingSelections();
    }

    private void OnAnyStaffRadioChanged(object sender, CheckedChangedEventArgs e)
    {
        if (e.Value && sender is RadioButton)
        {
            _viewModel.SelectAnyStaffCommand.Execute(null);
        }
    }

    private void OnStaffRadioChanged(object sender, CheckedChangedEventArgs e)
    {
        // Unchecking also raises this event with Value false, so it is ignored; the staff member
        // comes from the button's data context.
        if (e.Value && sender is RadioButton rb && rb.BindingContext is UserDto staff)
        {
            _viewModel.SelectStaffByIdCommand.Execute(staff.Id);
        }
    }
}
