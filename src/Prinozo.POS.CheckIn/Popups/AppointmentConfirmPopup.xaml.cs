/*
 * Builds a check-in confirmation popup for a customer's appointments. It shows reward points, a
 * date-and-time line or an appointment count, and one card per booked service. Everything is built
 * in the constructor, which sets the text of the XAML labels and adds cards to ServicesContainer.
 * The two button handlers close the popup with true or false, which is the result the caller gets
 * back.
 */
using CommunityToolkit.Maui.Views;
using Prinozo.DataModels.Dto;
using Microsoft.Maui.Controls.Shapes;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Prinozo.POS.CheckIn.Popups;

public partial class AppointmentConfirmPopup : Popup
{
    /// <summary>
    /// Holds the same list passed to the constructor. It is exposed so the caller can read it after
    /// the popup closes.
    /// </summary>
    public List<AppointmentDto> Appointments { get; private set; }
    public int RewardPoints { get; private set; }

    /// <summary>
    /// The appointments argument must not be null. An empty list shows "0 appointments today" and
    /// the "No services listed" message.
    /// </summary>
    public AppointmentConfirmPopup(List<AppointmentDto> appointments, int rewardPoints)
    {
        // Must run before anything else, because RewardPointsLabel, AppointmentTimeLabel and
        // ServicesContainer are created by the XAML it loads.
        InitializeComponent();
        Appointments = appointments;
        RewardPoints = rewardPoints;

        // Set reward points
        RewardPointsLabel.Text = $"🎁 {rewardPoints} Points";

        // Populate appointment time and services
        if (appointments.Count == 1)
        {
            var appointment = appointments[0];
            AppointmentTimeLabel.Text = $"📅 {appointment.Time:dddd, MMMM dd} at {appointment.Time:h:mm tt}";
        }
        else
        {
            AppointmentTimeLabel.Text = $"📅 {appointments.Count} appointments today";
        }

        // Build services list from all appointments
        int serviceCount = 0;
        foreach (var appointment in appointments)
        {
            // An appointment with null or empty Services adds nothing to the list, not even its
            // time header.
            if (appointment.Services != null && appointment.Services.Count > 0)
            {
                // Add appointment time header if multiple appointments
                if (appointments.Count > 1)
                {
                    // Time headers appear only when there are several appointments, so each group
                    // of services shows the time it belongs to.
                    var timeHeader = new Label
                    {
                        Text = $"⏰ {appointment.Time:h:mm tt}",
                        FontSize = 14,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Color.FromArgb("#4A90E2"),
                        Margin = new Thickness(0, serviceCount > 0 ? 10 : 0, 0, 5)
                    };
                    ServicesContainer.Children.Add(timeHeader);
                }

                foreach (var service in appointment.Services)
                {
                    // Counts services across all appointments, not per appointment. The header
                    // spacing above and the empty-state check below both read it.
                    serviceCount++;

                    var serviceFrame = new Border
                    {
                        Background = Colors.White,
                        StrokeShape = new RoundRectangle { CornerRadius = 8 },
                        Padding = new Thickness(12, 8),
                        Margin = new Thickness(0, 0, 0, 5)
                    };

                    // The second, auto-width column is declared but never filled. The service text
                    // sits in the star column, which takes the full width.
                    var serviceGrid = new Grid
                    {
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = GridLength.Auto }
                        },
                        ColumnSpacing = 10
                    };

                    var serviceInfo = new VerticalStackLayout
                    {
                        Spacing = 3
                    };

                    var serviceName = new Label
                    {
                        Text = service.Product?.Name ?? "Service",
                        FontSize = 16,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Color.FromArgb("#2C3E50")
                    };

                    var staffName = new Label
                    {
                        Text = $"with {service.Staff?.FullName ?? "Available Staff"}",
                        FontSize = 14,
                        TextColor = Color.FromArgb("#6C757D")
                    };

                    serviceInfo.Children.Add(serviceName);
                    serviceInfo.Children.Add(staffName);
                    serviceGrid.Children.Add(serviceInfo);
                    Grid.SetColumn(serviceInfo, 0);
                    serviceFrame.Content = serviceGrid;
                    ServicesContainer.Children.Add(serviceFrame);
                }
            }
        }

        // If no services found, show a generic message
        if (serviceCount == 0)
        {
            // Shown when no appointment had any service, including when the list is empty.
            var noServicesLabel = new Label
            {
                Text = "No services listed",
                FontSize = 14,
                TextColor = Color.FromArgb("#6C757D"),
                FontAttributes = FontAttributes.Italic
            };
            ServicesContainer.Children.Add(noServicesLabel);
        }
    }

    private void OnUseAppointmentClicked(object? sender, EventArgs e)
    {
        // The awaiting caller receives true as the popup result and can then load these
        // appointments' services.
        Close(true);  // Return true for "Use Appointment Services"
    }

    private void OnSelectDifferentClicked(object? sender, EventArgs e)
    {
        Close(false);  // Return false for "Select Different Services"
    }
}
