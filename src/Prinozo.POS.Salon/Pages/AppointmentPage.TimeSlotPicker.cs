/*
 * Fills the appointment page's time-slot picker from the view model's slots and pushes each chosen
 * slot back to it.
 */
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

public partial class AppointmentPage : ContentPage
{
    public AppointmentPage(AppointmentViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;

        // Populate time slot picker
        TimeSlotPicker.ItemsSource = viewModel.TimeSlots;
        TimeSlotPicker.ItemDisplayBinding = new Microsoft.Maui.Controls.Binding("HourDisplay");

        // Sync picker SelectedItem -> ViewModel
        TimeSlotPicker.SelectedIndexChanged += (_, _) =>
        {
            // A cleared selection gives a null item, which fails this type test, so the view model
            // keeps its previous slot.
            if (TimeSlotPicker.SelectedItem is Models.AppointmentSlot slot)
                viewModel.SelectedTimeSlot = slot;
        };
    }
}
