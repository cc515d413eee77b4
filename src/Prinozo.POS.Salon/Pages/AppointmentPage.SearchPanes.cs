using System.Linq;
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace Prinozo.POS.Salon.Pages;

/// <summary>
/// AppointmentPage renders a three-pane layout: customer search, upcoming appointments,
/// and a basic calendar placeholder. All data flows through shared singleton services so
/// both POS screens stay in sync with CSR App appointment updates.
/// </summary>
public partial class AppointmentPage : ContentPage
{
    public AppointmentPage()
    {
        InitializeComponent();
        // The list starts bound to the shared collection, not a filtered copy, so it shows every
        // appointment until a search narrows it.
        UpcomingList.ItemsSource = AppointmentStateService.Appointments;
        RefreshAppointments();

        // The handler is never removed, so the singleton keeps this page alive and each new page
        // adds another subscriber.
        AppStateService.Instance.PropertyChanged += (_, args) =>
        {
            if (args.PropertyName == nameof(AppStateService.UpdatedAppointments))
            {
                // A shared-state update rebinds to the full collection, which drops any search
                // filter currently applied.
                RefreshAppointments();
            }
        };
    }

    /// <summary>
    /// Applies the current search text so the upcoming list reflects the same filtered data
    /// the CSR app sees, providing real-time feedback as clerks refine their query.
    /// </summary>
    private async void OnSearchChanged(object? sender, TextChangedEventArgs e)
    {
        var filtered = await AppointmentStateService.GetAppointmentsAsync(e.NewTextValue);

        // Replaces the binding with the returned result; later edits to the shared collection
        // reach the list only after RefreshAppointments rebinds it.
        UpcomingList.ItemsSource = filtered;
    }

    /// <summary>
    /// Ensures clicking a customer search result hydrates the upcoming list with their as this
    /// is the fastest path to view or modify an appointment.
    /// </summary>
    private async void OnSearchResultSelected(object? sender, AppointmentDto appointment)
    {
        var filtered = await AppointmentStateService.GetAppointmentsAsync(appointment.CustomerName);

        if (UpcomingList != null)
        {
            UpcomingList.ItemsSource = filtered;
        }
    }

    /// <summary>
    /// Refreshes the upcoming list when the earlier shared state reports an update from the
    /// CSR application, keeping dashboards synchronized across apps.
    /// </summary>
    private void RefreshAppointments()
    {
        if (UpcomingList != null)
        {
            UpcomingList.ItemsSource = AppointmentStateService.Appointments;
        }
    }


}
