/*
 * Draws a day's appointments as colored, tappable boxes over a timeline, positioning each one by
 * pixel offsets inside this grid's single cell. A bound ObservableCollection of layout entries
 * feeds the panel. Setting the property moves the collection-change subscription to the new
 * collection. Any change to the collection's contents, or a width change of more than 5 pixels,
 * rebuilds every child from scratch through RenderAppointments. Entries are grouped by GroupId,
 * and each group splits the panel width by its largest column count. Start time and duration
 * become a vertical offset and a height at 80 pixels per hour, counted from 8 AM. Taps are
 * reported through the AppointmentTapped event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Prinozo.POS.Salon.Models;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using static Prinozo.DataModels.Dto.AppointmentDto;
using Microsoft.Maui.Graphics;
using Prinozo.DataModels.Dto;

namespace Prinozo.POS.Salon.Controls
{
    public class AppointmentPanel : Grid
    {
        /// <summary>
        /// Bindable so XAML can bind a view model's collection; the change callback keeps the
        /// CollectionChanged subscription on whichever collection is current.
        /// </summary>
        public static readonly BindableProperty AppointmentsProperty =
            BindableProperty.Create(
                nameof(Appointments),
                typeof(ObservableCollection<AppointmentLayout>),
                typeof(AppointmentPanel),
                null,
                propertyChanged: OnAppointmentsChanged);

        public ObservableCollection<AppointmentLayout> Appointments
        {
            get => (ObservableCollection<AppointmentLayout>)GetValue(AppointmentsProperty);
            set => SetValue(AppointmentsProperty, value);
        }
        
        public AppointmentPanel()
        {
            // Listen for size changes to properly position appointments
            this.SizeChanged += OnSizeChanged;
            
            // Start with a reasonable minimum height to prevent infinite expansion
            this.MinimumHeightRequest = 1200; // Enough for full day (15 hours * 80px per hour)
            this.BackgroundColor = Colors.Transparent;
            
            Console.WriteLine("AppointmentPanel initialized with absolute positioning");
        }

        /// <summary>
        /// Starts at 0, so the first real layout width always passes the 5-pixel check and triggers
        /// the first render.
        /// </summary>
        private double _lastWidth = 0;

        /// <summary>
        /// Only width matters here because the x positions and box widths come from Width; height
        /// changes never trigger a rebuild.
        /// </summary>
        private void OnSizeChanged(object sender, EventArgs e)
        {
            // Only re-render when width changes significantly to avoid excessive updates
            if (Math.Abs(Width - _lastWidth) > 5)
            {
                _lastWidth = Width;
                RenderAppointments();
            }
        }

        /// <summary>
        /// Detaching from the old collection first prevents a replaced collection from still
        /// forcing re-renders of this panel.
        /// </summary>
        private static void OnAppointmentsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var panel = (AppointmentPanel)bindable;
            
            // Unsubscribe from old collection events
            if (oldValue is ObservableCollection<AppointmentLayout> oldCollection)
            {
                oldCollection.CollectionChanged -= panel.OnAppointmentsCollectionChanged;
            }
            
            // Subscribe to new collection events  
            if (newValue is ObservableCollection<AppointmentLayout> newCollection)
            {
                newCollection.CollectionChanged += panel.OnAppointmentsCollectionChanged;
                panel.RenderAppointments();
            }
            else
            {
                // Clear if no appointments
                panel.Children.Clear();
            }
        }

        /// <summary>
        /// Any add, remove, replace or reset rebuilds the whole panel rather than patching only the
        /// affected boxes.
        /// </summary>
        private void OnAppointmentsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Re-render when the collection content changes
            RenderAppointments();
        }

        private void RenderAppointments()
        {
            // Every render starts from an empty panel, so boxes from the previous pass never stack
            // under the new ones.
            Children.Clear();

            if (Appointments == null || Appointments.Count == 0)
            {
                Console.WriteLine("AppointmentPanel.RenderAppointments: No appointments to render");
                return;
            }

            Console.WriteLine($"AppointmentPanel.RenderAppointments: Rendering {Appointments.Count} appointments using absolute positioning");

            // Before the first layout MAUI reports Width as -1, so the 300-pixel floor gives a
            // usable width; with Width 620 the result is 600.
            var panelWidth = Math.Max(300, Width - 20); // Reasonable width with proper margins

            // Group appointments by GroupId
            var groupedAppointments = Appointments.GroupBy(a => a.GroupId).ToList();

            foreach (var group in groupedAppointments)
            {
                // Column width depends on the number of columns within this group
                var maxColumns = group.Max(a => a.TotalColumns);
                // Example: a panel width of 600 with a group whose widest entry has 3 columns
                // gives 200 pixels per column.
                var columnWidth = panelWidth / maxColumns;

                foreach (var layout in group)
                {
                    if (!layout.Appointment.StartTime.HasValue)
                    {
                        Console.WriteLine($"Skipping appointment {layout.Appointment.Id} - {layout.Appointment.CustomerName} - no start time");
                        // Without a start time there is no vertical position, so the entry is
                        // dropped from this render only.
                        continue;
                    }
                    // A failure while building one box is logged and skipped, so the remaining
                    // appointments still render.
                    try
                    {
                        // Pick background color by status
                        string status = layout.Appointment.Status;
                        Color backgroundColor = Colors.Brown; // Default
// Statuses are matched as exact, case-sensitive strings; any status not listed, including null,
// falls to the grey branch.
if (status == "Pending")
{
    backgroundColor = Colors.Brown;
}
else if (status == "Confirmed")
{
    backgroundColor = Colors.DarkSlateGrey;
}
else if (status == "Cancelled")
{
    backgroundColor = Colors.Black;
}
else
{
    backgroundColor = Colors.Grey;
}

                        // Simple pixel-based positioning with group-based column sizing
                        var width = columnWidth - 5; // Small margin between columns
                        // Continuing the example, Column 2 gives x = 400 and width = 195, which
                        // leaves a 5-pixel gap before the next column.
                        var x = layout.Column * columnWidth; // Use actual group column count
                        var height = CalculateHeight(layout.Appointment.Duration);

                        // Calculate Y position relative to AppointmentsContainer start
                        // Since AppointmentPanel is inside a container that starts at 8AM timeline position,
                        // we need Y=0 to represent the container's start (8AM), not absolute 8AM
                        var timelineStartHour = new TimeSpan(8, 0, 0); // 8 AM
                        var appointmentLocalTime = layout.Appointment.StartTime.Value; // Already in local time
                        var hoursFromTimelineStart = (appointmentLocalTime.TimeOfDay - timelineStartHour).TotalHours;
                        var pixelsPerHour = 80.0;
                        // Example: a 10:30 start is 2.5 hours after 8 AM, giving y = 200. Any
                        // start before 8 AM gives a negative offset, which is clamped to the top
                        // edge.
                        var y = Math.Max(0, hoursFromTimelineStart * pixelsPerHour); // Relative to AppointmentsContainer
                        
                        // Create the appointment border
                        var appointmentBorder = new Border
                        {
                            BackgroundColor = backgroundColor,
                            Stroke = Colors.White,
                            StrokeThickness = 1,
                            Padding = new Thickness(5),
                            HeightRequest = height,
                            WidthRequest = width,
                            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle 
                            { 
                                CornerRadius = new CornerRadius(5) 
                            }
                        };
                        
                        Console.WriteLine($"Creating appointment UI: {layout.Appointment.Id} - {layout.Appointment.CustomerName} - " +
                                        $"StartTime: {appointmentLocalTime:HH:mm} (local), " +
                                        $"Hours from 8AM: {hoursFromTimelineStart:F2}, " +
                                        $"Position: X={x:F0}px, Y={y:F0}px, " +
                                        $"Size: W={width:F0}px, H={height:F0}px");
                        
                        // Create content grid
                        var grid = new Grid
                        {
                            RowDefinitions = new RowDefinitionCollection
                            {
                                new RowDefinition { Height = GridLength.Auto },
                                new RowDefinition { Height = GridLength.Auto },
                                new RowDefinition { Height = GridLength.Auto }
                            },
                            Padding = new Thickness(5, 5) // Minimal padding
                        };
                        
                        // Header
                        grid.Add(new Label
                        {
                            Text = $"{layout.Appointment.CustomerName} ({layout.Appointment.TechName})",
                            FontAttributes = FontAttributes.Bold,
                            TextColor = Colors.White,
                            FontSize = 14,
                            LineBreakMode = LineBreakMode.TailTruncation
                        }, 0, 0);

                        // Time and duration
                        if (layout.Appointment.StartTime.HasValue)
                        {
                            var endTime = layout.Appointment.EndTime.Value; // Already in local time
                            grid.Add(new Label
                            {
                                Text = $"{appointmentLocalTime:h:mm tt}-{endTime:h:mm tt}",
                                TextColor = Colors.White,
                                FontSize = 12,
                                Opacity = 0.8,
                                LineBreakMode = LineBreakMode.TailTruncation
                            }, 0, 1);
                        }

                        // Service info
                        var services = layout.Appointment.Services;
                        // With three services the label reads the first service's name followed by
                        // "+2". With one service nothing is appended, and with null services the
                        // label is blank.
                        var additionalServices = services?.Count > 1
                            ? $" +{services.Count - 1}"
                            : "";
                        grid.Add(new Label
                        {
                            Text = $"{services?.FirstOrDefault()?.Product.Name} {additionalServices}",
                            TextColor = Colors.White,
                            FontSize = 12,
                            Opacity = 0.8,
                            LineBreakMode = LineBreakMode.TailTruncation
                        }, 0, 2);
                        
                        appointmentBorder.Content = grid;
                        
                        // Add tap gesture recognizer
                        var tapGesture = new TapGestureRecognizer();
                        // The lambda captures this loop's layout, so each box reports its own
                        // appointment, with the panel as the sender.
                        tapGesture.Tapped += (s, e) =>
                        {
                            AppointmentTapped?.Invoke(this, layout.Appointment);
                        };
                        appointmentBorder.GestureRecognizers.Add(tapGesture);

                        // Position using the Margin property to abandon Grid constraints
                        appointmentBorder.HorizontalOptions = LayoutOptions.Start;
                        appointmentBorder.VerticalOptions = LayoutOptions.Start;
                        // All boxes sit in the same cell anchored top-left, so the left and top
                        // margins act as absolute x and y coordinates.
                        appointmentBorder.Margin = new Thickness(x, y, 0, 0); // x, y, right, bottom
                        
                        Children.Add(appointmentBorder);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Error rendering appointment {layout.Appointment.Id}: {ex.Message}");
                    }
                }
            }
            
            Console.WriteLine($"AppointmentPanel.RenderAppointments: Finished rendering {Appointments.Count} appointments");
        }

        /// <summary>
        /// Raised with the tapped layout's Appointment object as the argument.
        /// </summary>
        public event EventHandler<object> AppointmentTapped;

        /// <summary>
        /// Converts a duration to pixels on the same 80-per-hour scale as the y offset, so a box's
        /// bottom edge lines up with its end time.
        /// </summary>
        private double CalculateHeight(TimeSpan duration)
        {
            // 80 pixels per hour (from the timeline: each hour is 80px high)
            // This means 1 minute = 1.333... pixels, 30 minutes = 40 pixels
            // For 2-hour appointment (120 minutes) = 2 * 80 = 160 pixels
            var pixelsPerHour = 80.0; // 1 hour = 80 pixels in the timeline UI
            var heightInPixels = duration.TotalHours * pixelsPerHour;
            
            var minHeight = 40.0; // Minimum height for any appointment (30 minutes = 40 pixels)
            
            Console.WriteLine($"CalculateHeight: Duration {duration.TotalMinutes} minutes = {heightInPixels:F2} pixels (min: {minHeight})");
            // Example: 45 minutes gives 60 pixels, while 20 minutes gives about 26.7, which is
            // raised to the 40-pixel floor so short appointments stay readable.
            return Math.Max(minHeight, heightInPixels);
        }
    }
}
