/*
 * Drives the salon app through a Salon object created per test and disposed through Dispose. Tests
 * start it, send host-style text lines with Do, read view models with Model and services with
 * Service, and check backend state through Api. Api hands an HttpClient call to Salon.Off and
 * returns its result. The reminder tests log in as admin on the backend and store the token, its
 * expiry and the reminder preferences before Start, then let time pass with wait. SmsService.Sent
 * collects the texts so they can be checked.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;
using Xunit;

namespace Salon.Tests;

/// <summary>Jobs S1-S5 through the salon's own pages in the host stand-in against a fresh backend stand-in, then their rules.</summary>
public sealed class AppointmentTests : IDisposable
{
    private readonly Salon _salon = new();
    /// <summary>
    /// Local midnight of the next day. The wizard and slot tests book and query this day.
    /// </summary>
    private static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);

    private T Api<T>(Func<HttpClient, Task<T>> call) => Salon.Off(() => call(_salon.Backend));

    /// <summary>
    /// Reads one appointment back from the backend by id. The ! asserts that it was found.
    /// </summary>
    private AppointmentDto Appointment(int id) => Api(c => c.GetFromJsonAsync<AppointmentDto>($"api/Appointment/GetById?id={id}"))!;

    public void Dispose() => _salon.Dispose();

    private void Do(params string[] lines) => _salon.Do(lines);

    [Fact]
    public void S1_TodaysListAndAPickedAppointmentsStatusIsSaved()
    {
        _salon.Start();
        Do("go //AppointmentPage", "tap I dag");

        // Today's two appointments must be listed in exactly this order.
        Assert.Equal(new[] { "Cleo Diaz", "Ann Carter" }, _salon.Model<AppointmentViewModel>().Appointments.Select(a => a.CustomerName));
        // The first row is appointment 2, so the rows are not in id order, and the status tap is
        // saved to the backend at once.
        Do("pick 5 1", "tap Confirmed"); // list 5: the appointments, after the four filter pickers
        Assert.Equal("Confirmed", Appointment(2).Status);
        Do("tap REDIG. @2", "tap Completed"); // the tapped row, not the selected one
        Assert.Equal("Completed", Appointment(1).Status);

        // Filtering on the customer text narrows the list to the one matching appointment.
        Do("type Kund = Ann Carter", "tap Filtrera");
        Assert.Equal(new[] { "Ann Carter" }, _salon.Model<AppointmentViewModel>().Appointments.Select(a => a.CustomerName));
    }

    [Fact]
    public void S2_CalendarPutsTheDayInStaffColumnsAndATappedCardIsEdited()
    {
        _salon.Start();
        Do("go //AppointmentPage");

        var cleo = Assert.Single(_salon.Model<AppointmentViewModel>().AppointmentLayouts, l => l.Appointment.CustomerName == "Cleo Diaz");
        Assert.Equal((1, 2), (cleo.Column, cleo.TotalColumns)); // Ben Carter's column of two
        // A card is tapped by its label, customer name then staff name in parentheses, and the
        // status chosen in its editor is saved to the backend.
        Do("tap Cleo Diaz (Ben Carter)", "tap Cancelled");
        Assert.Equal("Cancelled", Appointment(2).Status);

        Do("tap Ny månadsvy"); // this month in whole weeks from Monday
        var month = _salon.Model<AppointmentViewModel>().MonthDays;
        // The month grid starts on a Monday and its length is a multiple of 7, padded with days
        // from the neighbouring months. IsCurrentMonth marks exactly the month's own days, and
        // today's cell lists its appointments as time then customer name.
        Assert.Equal((DayOfWeek.Monday, 0), (month[0].Date.DayOfWeek, month.Count % 7));
        Assert.Equal(DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month), month.Count(d => d.IsCurrentMonth));
        Assert.Contains("10:00 Cleo Diaz", month.Single(d => d.IsToday).Appointments);
    }

    [Fact]
    public void S3_WizardBooksTheAppointmentAndTextsAConfirmation()
    {
        _salon.Start();
        // The wizard steps are service, then date and staff, then time, then customer details.
        Do("go appointment-wizard", "tap Hair", "pick 1", "tap Next", $"type date = {Tomorrow:yyyy-MM-dd}", "tap Ben Carter", "tap Next",
            "pick 1", "tap Next", "type Phone number = (555) 666-7777", "type Customer name = Gus Hill", "tap Book");

        var booked = Api(c => c.GetFromJsonAsync<List<AppointmentDto>>($"api/Appointment/GetByDate?date={Tomorrow:yyyy-MM-dd}"))!
            .Single(a => a.CustomerName == "Gus Hill");
        // The first time picked lands at 9:00 on the chosen day, and ToLocalTime makes the stored
        // start comparable with local time. The phone typed with punctuation is stored as 10
        // digits and texted in +1 form.
        Assert.Equal((2, "5556667777", Tomorrow.AddHours(9)), (booked.TechId, booked.CustomerPhone, booked.StartTime!.Value.ToLocalTime()));
        Assert.Contains(SmsService.Sent, m => m.Phone == "+15556667777" && m.Text.Contains("Haircut with Ben Carter"));
    }

    /// <summary>Only confirmed appointments with a phone number, the set hours ahead (tomorrow's by default), are reminded, and then marked "Reminded".</summary>
    [Theory]
    [InlineData(24)]
    [InlineData(48)]
    public void S4_ConfirmedAppointmentsAreRemindedTheSetHoursAheadAndMarked(int hours)
    {
        // Each appointment starts the set hours plus 4 seconds from now, so its reminder falls due
        // during the 7 seconds that wait lets run below.
        var start = DateTime.UtcNow.AddHours(hours).AddSeconds(4);
        int Add(string phone, string status) => Api(async c => (await (await c.PostAsJsonAsync("api/Appointment/Add", new
            { customerName = "Ivy Jones", customerPhone = phone, status, time = start, startTime = start, endTime = start.AddMinutes(30) })).Content
            .ReadFromJsonAsync<JsonObject>())!["id"]!.GetValue<int>());
        // The numbers embed the hours: 24 gives 5552489999 and 5552480000. The check on the
        // +1555{hours}8 prefix then sees only this run's pair, and a single text means the Pending
        // appointment and the one without a phone were both skipped.
        var confirmed = Add($"555{hours}89999", "Confirmed");
        var pending = Add($"555{hours}80000", "Pending");
        Add("", "Confirmed");
        var login = Api(async c => await (await c.PostAsJsonAsync("api/authenticate/login", new { username = "admin", password = "admin123" })).Content.ReadFromJsonAsync<JsonObject>());

        // The token and an expiry one hour ahead are stored where the app reads them, so it can
        // call the backend without a login page.
        _salon.Screen.SecureStorage.SetAsync("access_token", (string)login!["token"]!);
        _salon.Screen.Preferences.Set("tokenExpiry", DateTime.UtcNow.AddHours(1).ToString("O"));
        _salon.Screen.Preferences.Set("SmsReminderMinBuffer", 0);
        _salon.Screen.Preferences.Set("SmsReminderHours", hours);
        _salon.Start().Do("wait 7");

        Assert.Single(SmsService.Sent, m => m.Phone.StartsWith($"+1555{hours}8") && m.Text.Contains("reminder"));
        // Only the confirmed appointment's status changes, and it becomes Reminded.
        Assert.Equal(("Reminded", "Pending"), (Appointment(confirmed).Status, Appointment(pending).Status));
    }

    /// <summary>Cancelled at another till after the reminder was scheduled: the reminder reads the status again and is not sent.</summary>
    [Fact]
    public void A_reminder_is_not_sent_for_an_appointment_cancelled_since()
    {
        // Six seconds past a day ahead, so the reminder falls due within the second wait, after
        // the cancel.
        var start = DateTime.UtcNow.AddDays(1).AddSeconds(6);
        var id = Api(async c => (await (await c.PostAsJsonAsync("api/Appointment/Add", new
            { customerName = "Joy Kent", customerPhone = "5557771234", status = "Confirmed", time = start, startTime = start, endTime = start.AddMinutes(30) })).Content
            .ReadFromJsonAsync<JsonObject>())!["id"]!.GetValue<int>());
        var login = Api(async c => await (await c.PostAsJsonAsync("api/authenticate/login", new { username = "admin", password = "admin123" })).Content.ReadFromJsonAsync<JsonObject>());
        _salon.Screen.SecureStorage.SetAsync("access_token", (string)login!["token"]!);
        _salon.Screen.Preferences.Set("tokenExpiry", DateTime.UtcNow.AddHours(1).ToString("O"));
        _salon.Screen.Preferences.Set("SmsReminderMinBuffer", 0);
        _salon.Start().Do("wait 1");

        // The cancel goes straight to the backend, so only a fresh read of the status can stop the
        // reminder.
        Api(c => c.PutAsync($"api/Appointment/UpdateStatus?id={id}&status=Cancelled", null)).EnsureSuccessStatusCode();
        Api(async _ => { await _salon.Service<IAppointmentService>().InvalidateAppointmentCacheAsync(Tomorrow); return 0; }); // as the calendar's refresh does
        Do("wait 7");

        Assert.DoesNotContain(SmsService.Sent, m => m.Phone == "+15557771234");
    }

    [Fact]
    public void S5_OptimisationSuggestsForTheRequestAndCopiesIt()
    {
        _salon.Start();
        Do("go //AIAppointmentOptimizationPage", "type please enter customer request here = Haircut in the morning",
            "tap 🔍 Get AI Optimization Suggestions");

        // For a request naming a service, the suggestion text lists that service with its length
        // in minutes.
        Assert.Contains("Haircut (45 min)", _salon.Model<AIAppointmentOptimizationViewModel>().OptimizationResult);
        Do("tap 📋 Copy Suggestions");
        // Copying puts the suggestions, including the request line, on the screen's clipboard.
        Assert.Contains("Request: Haircut in the morning", _salon.Screen.Clipboard.Text);
    }

    [Theory]
    [InlineData("Haircut 4pm-6pm", 16)]
    [InlineData("Haircut from 4 to 6", 16)] // no am or pm: the afternoon, when the salon is open
    public void A_time_range_puts_its_slots_first(string request, double from)
    {
        _salon.Start();
        Do("go //AIAppointmentOptimizationPage", $"type please enter customer request here = {request}",
            "tap 🔍 Get AI Optimization Suggestions");

        // The first three recommended slots are the range start and the next two half-hours in
        // h:mm tt form, so 16 gives 4:00 PM, 4:30 PM and 5:00 PM.
        Assert.Equal(new[] { from, from + 0.5, from + 1 }.Select(h => DateTime.Today.AddHours(h).ToString("h:mm tt")),
            _salon.Model<AIAppointmentOptimizationViewModel>().RecommendedTimeSlots.Take(3));
    }

    [Fact]
    public void TimesConvertBetweenUtcAndTheClientsZone()
    {
        _salon.Screen.Preferences.Set("ClientTimeZoneId", "America/New_York");
        var zone = _salon.Start().Service<ITimeZoneService>();

        // New York is UTC-5 in winter and UTC-4 in summer. So 15:00 UTC becomes 10:00 local, 11:00
        // local becomes 15:00 UTC, and a null time stays null.
        Assert.Equal(new DateTime(2026, 1, 15, 10, 0, 0), zone.ConvertToClientTime(new DateTime(2026, 1, 15, 15, 0, 0, DateTimeKind.Utc)));
        Assert.Equal(new DateTime(2026, 7, 15, 15, 0, 0), zone.ConvertToUtc(new DateTime(2026, 7, 15, 11, 0, 0)));
        Assert.Null(zone.ConvertToClientTime((DateTime?)null));
    }

    /// <summary>Seeded tomorrow: Anna Berg (1) 11:00-11:30, Ben Carter (2) 14:00-14:45.</summary>
    [Fact]
    public void ASlotIsFreeWhenTheStaffMemberOrAnyoneIsFree()
    {
        var slots = _salon.Start().Service<ITimeSlotService>();
        // Asks for 45-minute slots for one staff member, or for anyone when null, and reports
        // whether the slot at the given start is available.
        bool Free(int? staff, int hour, int minute) => Api(_ => slots.GetAvailableTimeSlotsAsync(Tomorrow, staff, TimeSpan.FromMinutes(45)))
            .Single(s => s.StartTime == new TimeSpan(hour, minute, 0)).IsAvailable;

        // 13:30 plus 45 minutes runs to 14:15, which overlaps staff 2's booking at 14:00, while
        // 13:15 ends at exactly 14:00.
        Assert.False(Free(2, 13, 30));
        Assert.True(Free(2, 13, 15)); // ends as the next one starts
        // Staff 1 is free at 14:00, and with no staff given the slot counts as free because
        // someone is.
        Assert.True(Free(1, 14, 0));
        Assert.True(Free(null, 14, 0));
        // No slot offered to staff 1 ends after 19:00.
        Assert.DoesNotContain(Api(_ => slots.GetAvailableTimeSlotsAsync(Tomorrow, 1, TimeSpan.FromMinutes(45))), s => s.EndTime > new TimeSpan(19, 0, 0));
    }

    [Fact]
    public void EachWizardStepHoldsUntilItIsComplete()
    {
        _salon.Start();
        // Next on the first step with no service chosen shows a message and stays put. The OK tap
        // later dismisses it.
        Do("go appointment-wizard", "tap Next");
        Assert.Contains("Choose at least one service.", _salon.Shown);
        // A date with no time chosen stops at the time step, which the two Next taps reach.
        Do("tap OK", "tap Hair", "pick 1", "tap Next", $"type date = {Tomorrow:yyyy-MM-dd}", "tap Next", "tap Next");
        Assert.Contains("Choose a time.", _salon.Shown);
        // A 6-digit phone blocks booking, so the wizard must still be on step 4.
        Do("tap OK", "pick 1", "tap Next", "type Phone number = 555123", "type Customer name = Gus Hill", "tap Book");
        Assert.Contains("10-digit phone number", _salon.Shown);
        Assert.Equal(4, _salon.Model<AppointmentWizardContainerViewModel>().CurrentStep);
    }
}
