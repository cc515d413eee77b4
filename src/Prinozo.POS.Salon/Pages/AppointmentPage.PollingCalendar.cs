/*
 * Shows the appointments for one chosen day, plus two 15-day strips centred on that day: a strip
 * of per-day summaries and a calendar strip. Every load goes through
 * LoadAppointmentsForSelectedDateAsync, which asks the sync handler for the selected day at the
 * stored location. ApplyAppointments then sorts the results, groups them by calendar day and
 * rebinds both strips. The date picker dateEntry holds the selected day, and every handler reads
 * it or sets it. While the page is visible, a 30-second timer reloads through the dispatcher;
 * OnAppearing starts it and OnDisappearing tears it down.
 */
using System.Text.Json;
using System.Timers;
using Prinozo.POS.Salon.Models;
using Timer = System.Timers.Timer;

namespace Prinozo.POS.Salon.Pages;

public partial class AppointmentPage : ContentPage
{
    /// <summary>
    /// One cell of the calendar strip, built by BindCalendar and passed back as the tap parameter
    /// to OnCalendarDayTapped.
    /// </summary>
    private sealed class CalendarDayItem
    {
        public DateTime? Date { get; set; }
        public bool IsToday { get; set; }
        public bool IsSelected { get; set; }
        public bool IsEnabled { get; set; }
        public bool HasAppointments { get; set; }
    }

    private readonly Salon_SyncHandler syncHandler;
    private Timer? pollingTimer;
    /// <summary>
    /// Makes OnAppearing run the initial load only once; after that, reloads come from the timer,
    /// calendar taps and the load tap.
    /// </summary>
    private bool hasLoaded;

    /// <summary>
    /// Selects today and binds a calendar strip with no appointment markers, so days are visible
    /// before the first request returns.
    /// </summary>
    public AppointmentPage()
    {
        InitializeComponent();
        syncHandler = new Salon_SyncHandler();
        dateEntry.Date = DateTime.Today;
        BindCalendar();
        UpdateSelectedDateLabel();
    }

    /// <summary>
    /// Load errors are caught inside LoadAppointmentsForSelectedDateAsync, so hasLoaded becomes
    /// true even after a failed first load, and the timer starts only once that load has finished.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (!hasLoaded)
        {
            await LoadAppointmentsForSelectedDateAsync();
            hasLoaded = true;
        }

        // Repeated appearances create no second timer, because StartPollingTimer returns early
        // while one exists.
        StartPollingTimer();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Disposing the timer stops background reloads while the page is hidden; the next
        // OnAppearing creates a fresh one.
        StopPollingTimer();
    }

    private async Task LoadAppointmentsForSelectedDateAsync()
    {
        try
        {
            // The scroll buttons stay disabled during the request; the finally block sets them
            // again from the actual scroll positions.
            suggestionScrollPreviousButton.IsEnabled = false;
            suggestionScrollNextButton.IsEnabled = false;
            calendarScrollPreviousButton.IsEnabled = false;
            calendarScrollNextButton.IsEnabled = false;

            var selectedDate = GetSelectedDate().Date;
            // Falls back to location 0 when no storefront location has been stored.
            var locationId = Preferences.Get(Salon_SyncHandler.STOREFRONT_PAYMENTLOCATION, 0);
            // Passing the same date as start and end asks for a single day.
            var appointments = await syncHandler.GetAppointmentsAsync(selectedDate, selectedDate, locationId);

            ApplyAppointments(selectedDate, appointments);
        }
        catch (Exception ex)
        {
            // On failure the list is cleared, an error card replaces the summary strip, and the
            // calendar is rebound with no appointment markers.
            appointmentsCollectionView.ItemsSource = null;
            BindEmptySuggestionState("Unable to load appointments.", ex.Message);
            BindCalendar();
            await DisplayAlert("Error", ex.Message, "Dismiss");
        }
        finally
        {
            // Runs after both success and failure, so the labels and buttons always match the
            // picker.
            UpdateSelectedDateLabel();
            UpdateScrollButtonsState();
        }
    }

    /// <summary>
    /// Appointments with no Date stay in the main list, where OrderBy puts null first, but they are
    /// left out of the grouping and so of both strips.
    /// </summary>
    private void ApplyAppointments(DateTime selectedDate, IEnumerable<AppointmentSummary> appointments)
    {
        var orderedAppointments = appointments
            .OrderBy(x => x.Date)
            .ToList();

        appointmentsCollectionView.ItemsSource = orderedAppointments;

        // Keys are midnight values so they match the .Date lookups in both strips; for example, an
        // appointment at 14:30 on 3 March groups under 3 March 00:00.
        var groupedAppointments = orderedAppointments
            .Where(x => x.Date.HasValue)
            .GroupBy(x => x.Date!.Value.Date)
            .ToDictionary(x => x.Key, x => x.ToList());

        BindSuggestedAppointments(selectedDate, groupedAppointments);
        BindCalendar(selectedDate, groupedAppointments);
        UpdateSelectedDateLabel();
    }

    /// <summary>
    /// Builds 15 entries, from 7 days before the selected day to 7 days after. Items with and
    /// without appointments share one anonymous shape, the same one BindEmptySuggestionState uses.
    /// </summary>
    private void BindSuggestedAppointments(
        DateTime selectedDate,
        IReadOnlyDictionary<DateTime, List<AppointmentSummary>> groupedAppointments)
    {
        List<object> suggestions = [];

        for (var offset = -7; offset <= 7; offset++)
        {
            var date = selectedDate.Date.AddDays(offset);
            var appointments = groupedAppointments.GetValueOrDefault(date);
            var label = date.Date == DateTime.Today
                ? "Today"
                : date.ToString("ddd | MMM d");
            var occupiedSlots = appointments?.Count ?? 0;

            if (occupiedSlots == 0)
            {
                suggestions.Add(new
                {
                    Date = date,
                    DateLabel = label,
                    FirstSlot = (string?)null,
                    FirstAppointment = (AppointmentSummary?)null,
                    OccupiedSlots = 0
                });
                continue;
            }

            // GroupBy keeps the source order, so index 0 is the earliest appointment of that day.
            var firstAppointment = appointments![0];

            suggestions.Add(new
            {
                Date = date,
                DateLabel = label,
                FirstSlot = firstAppointment.Date?.ToString("h:mm tt"),
                FirstAppointment = firstAppointment,
                OccupiedSlots = occupiedSlots
            });
        }

        suggestionsCollectionView.ItemsSource = suggestions;
        // Queued on the dispatcher, so the centring scroll and the button update run after this
        // method returns rather than right after ItemsSource is replaced.
        Dispatcher.Dispatch(() =>
        {
            // The items are anonymous types, so dynamic is used to read their Date.
            var selectedItem = suggestions.FirstOrDefault(item => ((dynamic)item).Date.Date == selectedDate.Date);
            if (selectedItem != null)
            {
                suggestionsCollectionView.ScrollTo(selectedItem, position: ScrollToPosition.Center, animate: false);
            }

            UpdateScrollButtonsState();
        });
    }

    private void BindCalendar(
        DateTime? selectedDate = null,
        IReadOnlyDictionary<DateTime, List<AppointmentSummary>>? groupedAppointments = null)
    {
        // Without arguments (from the constructor or the error path), centres on the picker's date
        // and marks no day as having appointments.
        var currentSelection = selectedDate?.Date ?? GetSelectedDate().Date;
        groupedAppointments ??= new Dictionary<DateTime, List<AppointmentSummary>>();
        var calendarDays = new List<CalendarDayItem>();
        for (var offset = -7; offset <= 7; offset++)
        {
            var date = currentSelection.AddDays(offset);
            calendarDays.Add(new CalendarDayItem
            {
                Date = date,
                IsToday = date.Date == DateTime.Today,
                IsSelected = date.Date == currentSelection,
                IsEnabled = date.Date != currentSelection,
                HasAppointments = groupedAppointments.ContainsKey(date.Date)
            });
        }

        calendarCollectionView.ItemsSource = calendarDays;
        Dispatcher.Dispatch(() =>
        {
            var selectedDay = calendarDays.FirstOrDefault(item => item.IsSelected);
            if (selectedDay != null)
            {
                calendarCollectionView.ScrollTo(selectedDay, position: ScrollToPosition.Center, animate: false);
            }

            UpdateScrollButtonsState();
        });
    }

    private void OnSuggestedAppointmentTapped(object? sender, TappedEventArgs e)
    {
        if (e.Parameter == null)
        {
            return;
        }

        // Only moves the picker; this handler starts no reload.
        dateEntry.Date = (DateTime)e.Parameter;
    }

    private void OnDateSelected(object? sender, DateChangedEventArgs e)
    {
        dateEntry.Date = e.NewDate.Date;
    }

    private async void OnCalendarDayTapped(object? sender, TappedEventArgs e)
    {
        if (e.Parameter is not CalendarDayItem day)
        {
            return;
        }

        // Every CalendarDayItem built by BindCalendar has a Date, so the value is present here.
        dateEntry.Date = day.Date!.Value.Date;
        dateEntry.Unfocus();
        await LoadAppointmentsForSelectedDateAsync();
    }

    private void OnScrollSuggestedPreviousClicked(object? sender, EventArgs e)
    {
        ScrollCarousel(suggestionsCollectionView, -1, removeEndChrome: true);
    }

    private void OnScrollSuggestedNextClicked(object? sender, EventArgs e)
    {
        ScrollCarousel(suggestionsCollectionView, 1, addStartChrome: true);
    }

    private void OnScrollCalendarPreviousClicked(object? sender, EventArgs e)
    {
        ScrollCarousel(calendarCollectionView, -1, removeEndChrome: true);
    }

    private void OnScrollCalendarNextClicked(object? sender, EventArgs e)
    {
        ScrollCarousel(calendarCollectionView, 1, addStartChrome: true);
    }

    private async void OnLoadTapped(object? sender, TappedEventArgs e)
    {
        await LoadAppointmentsForSelectedDateAsync();
    }

    private void StartPollingTimer()
    {
        if (pollingTimer is not null)
        {
            return;
        }

        // 30 seconds is 30000 ms; with AutoReset set, the timer fires repeatedly until
        // StopPollingTimer runs.
        pollingTimer = new Timer(TimeSpan.FromSeconds(30).TotalMilliseconds);
        pollingTimer.Elapsed += OnPollingTimerElapsed;
        pollingTimer.AutoReset = true;
        pollingTimer.Enabled = true;
    }

    private void StopPollingTimer()
    {
        if (pollingTimer is null)
        {
            return;
        }

        pollingTimer.Enabled = false;
        // Unhooking the handler before disposing means a tick from this timer cannot trigger a
        // reload after the page has gone.
        pollingTimer.Elapsed -= OnPollingTimerElapsed;
        pollingTimer.Dispose();
        pollingTimer = null;
    }

    private void OnPollingTimerElapsed(object? sender, ElapsedEventArgs e)
    {
        // Elapsed runs on a thread-pool thread, so the reload, which touches controls, is sent to
        // the UI dispatcher.
        Dispatcher.Dispatch(async () =>
        {
            await LoadAppointmentsForSelectedDateAsync();
        });
    }

    private DateTime GetSelectedDate()
    {
        return dateEntry.Date.Date;
    }

    private void UpdateSelectedDateLabel()
    {
        var selectedDate = GetSelectedDate();
        // When today is selected, the header reads "Today's appointments" and the short label gets
        // " (Today)". For any other day, the header shows the month, day and year, and the label
        // shows yyyy-MM-dd with no suffix.
        var suffix = selectedDate.Date == DateTime.Today ? " (Today)" : string.Empty;

        dateLookupLabel.Text = selectedDate.Date == DateTime.Today
            ? "Today's appointments"
            : $"Appointments for {selectedDate:MMM d, yyyy}";

        selectedDateLabel.Text = $"{selectedDate:yyyy-MM-dd}{suffix}";
    }

    private void UpdateScrollButtonsState()
    {
        // Each button is enabled only when CanScrollCarousel reports room to move in that
        // direction, -1 for back and 1 for forward.
        suggestionScrollPreviousButton.IsEnabled = CanScrollCarousel(suggestionsCollectionView, -1);
        suggestionScrollNextButton.IsEnabled = CanScrollCarousel(suggestionsCollectionView, 1);
        calendarScrollPreviousButton.IsEnabled = CanScrollCarousel(calendarCollectionView, -1);
        calendarScrollNextButton.IsEnabled = CanScrollCarousel(calendarCollectionView, 1);
    }

    private void BindEmptySuggestionState(string title, string detail)
    {
        // A single placeholder item in the summary shape: the title goes in DateLabel, the detail
        // in FirstSlot, and Date is null.
        suggestionsCollectionView.ItemsSource = new[]
        {
            new
            {
                Date = (DateTime?)null,
                DateLabel = title,
                FirstSlot = detail,
                FirstAppointment = (AppointmentSummary?)null,
                OccupiedSlots = 0
            }
        };
    }
}
