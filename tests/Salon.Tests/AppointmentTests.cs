using System.Net.Http.Json;
using System.Text.Json.Nodes;
using MauiHost;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.Pages;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels;
using Xunit;

namespace Salon.Tests;

/// <summary>Jobs S1-S5 through the salon's own pages in the host stand-in against a fresh backend stand-in, then their rules.</summary>
public sealed class AppointmentTests : IDisposable
{
    private readonly Backend _api = new();
    private readonly Screen _screen = new() { Quiet = TimeSpan.FromMilliseconds(300) };
    private static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);

    private void Start(Action<Screen>? setUp = null)
    {
        setUp?.Invoke(_screen);
        _screen.Preferences.Set("ApiBaseUrl", _api.Server());
        _screen.Start(Prinozo.POS.Salon.MauiProgram.CreateMauiApp);
        _screen.Loop.RunUntilQuiet(_screen.Quiet);
        if (_screen.Render().Contains("New Version Available")) Do("tap Cancel"); // the seed's newer version (S18)
    }

    /// <summary>Each line as the host runs it: done, then the screen shown (a shown section builds its page) and left to settle.</summary>
    private void Do(params string[] lines)
    {
        foreach (var line in lines)
        {
            Assert.Null(_screen.Do(line));
            _screen.Render();
            _screen.Loop.RunUntilQuiet(_screen.Quiet);
        }
    }

    private T Api<T>(Func<HttpClient, Task<T>> call) => Task.Run(() => call(new HttpClient { BaseAddress = new Uri(_api.Server()) })).GetAwaiter().GetResult();

    private AppointmentDto Appointment(int id) => Api(c => c.GetFromJsonAsync<AppointmentDto>($"api/Appointment/GetById?id={id}"))!;

    private T Model<T>() => Assert.IsType<T>(_screen.CurrentPage.BindingContext);

    public void Dispose() => _api.Dispose();

    [Fact]
    public void S1_TodaysListAndAPickedAppointmentsStatusIsSaved()
    {
        Start();
        Do("go //AppointmentPage", "tap I dag");

        Assert.Equal(new[] { "Cleo Diaz", "Ann Carter" }, Model<AppointmentViewModel>().Appointments.Select(a => a.CustomerName));
        Do("pick 5 1", "tap Confirmed"); // list 5: the appointments, after the four filter pickers
        Assert.Equal("Confirmed", Appointment(2).Status);
        Do("tap REDIG. @2", "tap Completed"); // the tapped row, not the selected one
        Assert.Equal("Completed", Appointment(1).Status);

        Do("type Kund = Ann Carter", "tap Filtrera");
        Assert.Equal(new[] { "Ann Carter" }, Model<AppointmentViewModel>().Appointments.Select(a => a.CustomerName));
    }

    [Fact]
    public void S2_CalendarPutsTheDayInStaffColumnsAndATappedCardIsEdited()
    {
        Start();
        Do("go //AppointmentPage");

        var cleo = Assert.Single(Model<AppointmentViewModel>().AppointmentLayouts, l => l.Appointment.CustomerName == "Cleo Diaz");
        Assert.Equal((1, 2), (cleo.Column, cleo.TotalColumns)); // Ben Carter's column of two
        Do("tap Cleo Diaz (Ben Carter)", "tap Cancelled");
        Assert.Equal("Cancelled", Appointment(2).Status);

        Do("tap Ny månadsvy"); // this month in whole weeks from Monday
        var month = Model<AppointmentViewModel>().MonthDays;
        Assert.Equal((DayOfWeek.Monday, 0), (month[0].Date.DayOfWeek, month.Count % 7));
        Assert.Equal(DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month), month.Count(d => d.IsCurrentMonth));
        Assert.Contains("10:00 Cleo Diaz", month.Single(d => d.IsToday).Appointments);
    }

    [Fact]
    public void S3_WizardBooksTheAppointmentAndTextsAConfirmation()
    {
        Start();
        Do("go appointment-wizard", "tap Hair", "pick 1", "tap Next", $"type date = {Tomorrow:yyyy-MM-dd}", "tap Ben Carter", "tap Next",
            "pick 1", "tap Next", "type Phone number = (555) 666-7777", "type Customer name = Gus Hill", "tap Book");

        var booked = Api(c => c.GetFromJsonAsync<List<AppointmentDto>>($"api/Appointment/GetByDate?date={Tomorrow:yyyy-MM-dd}"))!
            .Single(a => a.CustomerName == "Gus Hill");
        Assert.Equal((2, "5556667777", Tomorrow.AddHours(9)), (booked.TechId, booked.CustomerPhone, booked.StartTime!.Value.ToLocalTime()));
        Assert.Contains(SmsService.Sent, m => m.Phone == "+15556667777" && m.Text.Contains("Haircut with Ben Carter"));
    }

    /// <summary>Only confirmed appointments of tomorrow with a phone number are reminded, and then marked "Reminded".</summary>
    [Fact]
    public void S4_TomorrowsConfirmedAppointmentsAreRemindedAndMarked()
    {
        var start = DateTime.UtcNow.AddDays(1).AddSeconds(4);
        int Add(string phone, string status) => Api(async c => (await (await c.PostAsJsonAsync("api/Appointment/Add", new
            { customerName = "Ivy Jones", customerPhone = phone, status, time = start, startTime = start, endTime = start.AddMinutes(30) })).Content
            .ReadFromJsonAsync<JsonObject>())!["id"]!.GetValue<int>());
        var confirmed = Add("5558889999", "Confirmed");
        var pending = Add("5558880000", "Pending");
        Add("", "Confirmed");
        var login = Api(async c => await (await c.PostAsJsonAsync("api/authenticate/login", new { username = "admin", password = "admin123" })).Content.ReadFromJsonAsync<JsonObject>());

        Start(screen =>
        {
            screen.SecureStorage.SetAsync("access_token", (string)login!["token"]!);
            screen.Preferences.Set("tokenExpiry", DateTime.UtcNow.AddHours(1).ToString("O"));
            screen.Preferences.Set("SmsReminderMinBuffer", 0);
        });
        _screen.Loop.RunFor(TimeSpan.FromSeconds(7));

        Assert.Single(SmsService.Sent, m => m.Phone.StartsWith("+1555888") && m.Text.Contains("reminder"));
        Assert.Equal(("Reminded", "Pending"), (Appointment(confirmed).Status, Appointment(pending).Status));
    }

    [Fact]
    public void S5_OptimisationSuggestsForTheRequestAndCopiesIt()
    {
        Start();
        Do("go //AIAppointmentOptimizationPage", "type please enter customer request here = Haircut in the morning",
            "tap 🔍 Get AI Optimization Suggestions");

        Assert.Contains("Haircut (45 min)", Model<AIAppointmentOptimizationViewModel>().OptimizationResult);
        Do("tap 📋 Copy Suggestions");
        Assert.Contains("Request: Haircut in the morning", _screen.Clipboard.Text);
    }

    [Fact]
    public void TimesConvertBetweenUtcAndTheClientsZone()
    {
        Start(screen => screen.Preferences.Set("ClientTimeZoneId", "America/New_York"));
        var zone = _screen.Services.GetRequiredService<ITimeZoneService>();

        Assert.Equal(new DateTime(2026, 1, 15, 10, 0, 0), zone.ConvertToClientTime(new DateTime(2026, 1, 15, 15, 0, 0, DateTimeKind.Utc)));
        Assert.Equal(new DateTime(2026, 7, 15, 15, 0, 0), zone.ConvertToUtc(new DateTime(2026, 7, 15, 11, 0, 0)));
        Assert.Null(zone.ConvertToClientTime((DateTime?)null));
    }

    /// <summary>Seeded tomorrow: Anna Berg (1) 11:00-11:30, Ben Carter (2) 14:00-14:45.</summary>
    [Fact]
    public void ASlotIsFreeWhenTheStaffMemberOrAnyoneIsFree()
    {
        Start();
        var slots = _screen.Services.GetRequiredService<ITimeSlotService>();
        bool Free(int? staff, int hour, int minute) => Api(_ => slots.GetAvailableTimeSlotsAsync(Tomorrow, staff, TimeSpan.FromMinutes(45)))
            .Single(s => s.StartTime == new TimeSpan(hour, minute, 0)).IsAvailable;

        Assert.False(Free(2, 13, 30));
        Assert.True(Free(2, 13, 15)); // ends as the next one starts
        Assert.True(Free(1, 14, 0));
        Assert.True(Free(null, 14, 0));
        Assert.DoesNotContain(Api(_ => slots.GetAvailableTimeSlotsAsync(Tomorrow, 1, TimeSpan.FromMinutes(45))), s => s.EndTime > new TimeSpan(19, 0, 0));
    }

    [Fact]
    public void EachWizardStepHoldsUntilItIsComplete()
    {
        Start();
        Do("go appointment-wizard", "tap Next");
        Assert.Contains("Choose at least one service.", _screen.Render());
        Do("tap OK", "tap Hair", "pick 1", "tap Next", $"type date = {Tomorrow:yyyy-MM-dd}", "tap Next", "tap Next");
        Assert.Contains("Choose a time.", _screen.Render());
        Do("tap OK", "pick 1", "tap Next", "type Phone number = 555123", "type Customer name = Gus Hill", "tap Book");
        Assert.Contains("10-digit phone number", _screen.Render());
        Assert.Equal(4, Model<AppointmentWizardContainerViewModel>().CurrentStep);
    }
}

/// <summary>The backend stand-in on a free loopback port (the app reaches it over HTTP, as it does when run).</summary>
public sealed class Backend : WebApplicationFactory<Program>
{
    public Backend()
    {
        UseKestrel(options => options.Listen(System.Net.IPAddress.Loopback, 0));
        StartServer();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.ConfigureLogging(logging => logging.ClearProviders());

    public string Server() => Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>()
        .Features.Get<Microsoft.AspNetCore.Hosting.Server.Features.IServerAddressesFeature>()!.Addresses.First() + "/";
}
