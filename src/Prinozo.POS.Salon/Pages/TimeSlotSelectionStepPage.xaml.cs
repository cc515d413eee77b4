/*
 * Takes its view model by injection and calls InitializeAsync on every appearance, so returning to
 * the page initialises it again.
 */
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

public partial class TimeSlotSelectionStepPage : ContentPage
{
    private readonly TimeSlotSelectionStepViewModel _viewModel;

    public TimeSlotSelectionStepPage(TimeSlotSelectionStepViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        BindingContext = _viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _viewModel.InitializeAsync();
    }
}
