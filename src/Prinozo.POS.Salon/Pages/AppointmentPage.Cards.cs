using CommunityToolkit.Maui.Core.Extensions;
using Prinozo.POS.Salon.Converters;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;

namespace Prinozo.POS.Salon.Pages;

/// <summary>
/// Appointment management page with visual calendar display
/// </summary>
public partial class AppointmentPage : ContentPage
{
    #region Drag and Drop State

    /// <summary>
    /// Tracks the appointment card being dragged and its source staff column
    /// </summary>
    private Models.StaffAppointmentLayout? _draggedLayout;
    /// <summary>
    /// Card, layout and source staff id are set together at drag start and describe one drag at a
    /// time.
    /// </summary>
    private Grid? _draggedCard;
    private int? _sourceStaffId;

    /// <summary>
    /// Snapshot of the card's appearance when the drag starts, used to restore it on PayloadNone
    /// </summary>
    private FontAttributes _preDragFontAttributes;
    private double _preDragBackgroundOpacity;
    /// <summary>
    /// Nullable because the card may have no background colour set before the drag.
    /// </summary>
    private Color? _preDragBackgroundColor;

    /// <summary>
    /// Tracks the RowDefinition originally assigned to the card when the drag starts
    /// </summary>
    private (Grid parent, int originalRow) _dragCardOriginalPosition;

    /// <summary>
    /// Complete list of hour labels used to find the replacement row when the dragged
    /// card is removed from the grid during drag (e.g. after a successful drop).
    /// Initialized from the grid's children at drag start so it always reflects the live UI.
    /// </summary>
    private List<(Label label, int originalRow)> _hourLabelsForReuse = new();

    /// <summary>
    /// Fired when the dragged card has been detached from its grid.
    /// If no drop consumed it afterward (DropCompleted with PayloadNone), we restore it.
    /// </summary>
    public event EventHandler? DragCardRemoved;

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="AppointmentPage"/> class
    /// </summary>
    public AppointmentPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds the appointment card shown for each staff appointment layout
    /// </summary>
    private static DataTemplate CreateAppointmentCardTemplate()
    {
        // Builds a fresh card tree per item; bindings resolve against a StaffAppointmentLayout, so
        // paths are relative to it.
        return new DataTemplate(() =>
        {
            // Rows: customer and start time size to content, services take the remaining height.
            // Column 0 is a fixed 4-unit status strip.
            var card = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(4) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            // Card background and status strip share the same StatusColor binding.
            card.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Appointment.StatusColor"));
            // Card height comes from the layout, so a longer appointment is drawn taller within
            // its staff column.
            card.SetBinding(VisualElement.HeightRequestProperty, new Binding(nameof(Models.StaffAppointmentLayout.HeightRequest)));

            var dragGesture = new DragGestureRecognizer();
            // The drag carries the Appointment rather than the layout, so drop handlers receive
            // the appointment object as the parameter.
            dragGesture.SetBinding(DragGestureRecognizer.DragStartingCommandParameterProperty, new Binding(nameof(Models.StaffAppointmentLayout.Appointment)));
            card.GestureRecognizers.Add(dragGesture);

            var statusBar = new BoxView();
            statusBar.SetBinding(BoxView.ColorProperty, new Binding("Appointment.StatusColor"));
            // Spans all three rows so the strip runs the full card height beside the text column.
            Grid.SetRowSpan(statusBar, 3);
            card.Children.Add(statusBar);

            var customerLabel = new Label { FontAttributes = FontAttributes.Bold };
            customerLabel.SetBinding(Label.TextProperty, new Binding("Appointment.CustomerName"));
            Grid.SetColumn(customerLabel, 1);
            card.Children.Add(customerLabel);

            var startTimeLabel = new Label();
            startTimeLabel.SetBinding(Label.TextProperty, new Binding("Appointment.StartTime"));
            Grid.SetRow(startTimeLabel, 1);
            Grid.SetColumn(startTimeLabel, 1);
            card.Children.Add(startTimeLabel);

            // Service lists can be long; truncating keeps the card at its bound height instead of
            // growing past it.
            var servicesLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
            servicesLabel.SetBinding(Label.TextProperty, new Binding("Appointment.ServiceNames"));
            Grid.SetRow(servicesLabel, 2);
            Grid.SetColumn(servicesLabel, 1);
            card.Children.Add(servicesLabel);

            return card;
        });
    }
}
