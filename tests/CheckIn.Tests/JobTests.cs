/*
 * Runs each kiosk job end to end. Each test builds a Kiosk in a using block and drives its screen
 * with text lines in the host's syntax (dial, tap, type, pick, go). It then checks the page
 * reached and what the backend stored, through SignInsToday or Backend. C1 changes the process
 * time zone and restores it in finally. C6 depends on the garbage collector reporting a faulted
 * task whose exception was never read.
 */
using System.Net.Http.Json;
using Prinozo.DataModels.Dto;
using Prinozo.POS.CheckIn.Pages;
using Prinozo.POS.CheckIn.Popups;
using Prinozo.POS.CheckIn.ViewModels;
using CommunityToolkit.Maui.Views;
using Xunit;

namespace CheckIn.Tests;

/// <summary>One test a job (C1-C6), each run through the kiosk's own pages as the host stand-in shows them.</summary>
public class JobTests
{
    [Fact]
    public void C1_KnownCustomerWithAppointmentChecksInWithIt()
    {
        // The previous TZ value, which may be null, is kept so finally can put it back.
        // ClearCachedData makes TimeZoneInfo.Local read the new zone instead of a cached one.
        var zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "America/New_York"); // kiosk and backend in a zone other than UTC
        TimeZoneInfo.ClearCachedData();
        try
        {
            using var kiosk = new Kiosk();
            kiosk.Dial("5551234567");
            kiosk.Do("tap Verify");
            // Verify on a number with an appointment must open exactly one popup, the appointment
            // confirmation.
            Assert.IsType<AppointmentConfirmPopup>(Assert.Single(PopupExtensions.OpenPopups));
            // With TZ set to New York, a time converted between UTC and local the wrong number of
            // times would show an hour other than 3:00 PM.
            Assert.Contains("at 3:00 PM", kiosk.Screen.Render()); // the seed's "today 15:00"

            kiosk.Do("tap Use Appointment Services");

            kiosk.Page<PassCardQRPage>();
            // There must be exactly one sign-in for today. It links appointment 1 and carries its
            // services as the request, joined by comma and space.
            var signIn = Assert.Single(kiosk.SignInsToday());
            Assert.True(signIn.IsAppointment);
            Assert.Equal(1, signIn.AppointmentId);
            Assert.Equal("Gel Manicure, Classic Pedicure", signIn.Request);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void C2_UnknownNumberRegistersAndChecksIn()
    {
        using var kiosk = new Kiosk();
        kiosk.Dial("5550001111");
        kiosk.Do("tap Verify", "type First name = Cara");
        // Submit stays off while last name and birthday are empty, so Screen.Do returns a message
        // instead of tapping.
        Assert.Equal("'Submit' is off", kiosk.Screen.Do("tap Submit"));

        kiosk.Do("type Last name = Diaz", "type Month = 4", "type Day = 9", "tap Submit");

        kiosk.Page<PassCardQRPage>();
        // Registering must create the customer in the backend. The sign-in points at that new id
        // and keeps the typed birth month.
        var customer = kiosk.Backend<CustomerDto>("api/Customer/GetByPhone?phone=5550001111");
        Assert.Equal("Diaz", customer.LastName);
        var signIn = Assert.Single(kiosk.SignInsToday());
        Assert.True(signIn.IsNewCustomer);
        Assert.Equal(customer.Id, signIn.CustomerId);
        Assert.Equal(4, signIn.BirthMonth);
    }

    [Fact]
    public void C3_ChosenServicesGoWithTheSignIn()
    {
        using var kiosk = new Kiosk();
        kiosk.Dial("5559876543");
        kiosk.Do("tap Verify");
        var page = kiosk.Page<ServiceSelectionPage>();
        // The item template of the second CollectionView is built by hand and bound to the second
        // filtered service, so the test holds a card made before any selection.
        var card = (View)page.GetVisualTreeDescendants().OfType<CollectionView>().ElementAt(1).ItemTemplate.CreateContent();
        card.BindingContext = ((ServiceSelectionViewModel)page.BindingContext).FilteredServices[1];
        var unselected = card.BackgroundColor;

        // pick takes a list number, then an item number.
        kiosk.Do("pick 2 2");
        Assert.NotEqual(unselected, card.BackgroundColor); // a card already built follows the selection
        kiosk.Do("tap Clear All");
        Assert.Equal(unselected, card.BackgroundColor);
        // After these picks the request holds a single service name.
        kiosk.Do("pick 1 2", "pick 2 1", "tap Finish Check-In");

        kiosk.Page<PassCardQRPage>();
        Assert.Equal("Classic Pedicure", Assert.Single(kiosk.SignInsToday()).Request);
    }

    [Fact]
    public void C4_PassCardShowsNamePhoneAndQrOfTheLink()
    {
        // The preference given to the constructor switches selection to categories, so pick 3
        // chooses a category and the request records its name.
        using var kiosk = new Kiosk("CheckInSelectionMode=category");
        kiosk.Dial("5559876543");
        kiosk.Do("tap Verify", "pick 3", "tap Finish Check-In");

        var card = Assert.IsType<PassCardQRViewModel>(kiosk.Page<PassCardQRPage>().BindingContext);
        Assert.Equal("Ben Doyle", card.CustomerName);
        // The phone is shown formatted: 5559876543 becomes (555) 987-6543.
        Assert.Equal("(555) 987-6543", card.CustomerPhone);
        Assert.NotNull(card.QRCodeImage);
        Assert.StartsWith("💡", card.EmailMessage);
        var signIn = Assert.Single(kiosk.SignInsToday());
        Assert.Equal("Waxing", signIn.Request);
        Assert.EndsWith($"signInId={signIn.Id}", card.PassCardUrl);
    }

    [Fact]
    public void C5_WaitlistShowsTodaysPendingOldestFirst()
    {
        using var kiosk = new Kiosk();
        var api = kiosk.Api.CreateClient();
        // Three sign-ins are posted straight to the backend, aged 5, 50 and 30 seconds, and one of
        // them is Done. The waitlist keeps only Pending ones, oldest first, so Early (30 s) is 1
        // and Late (5 s) is 2.
        foreach (var (name, secondsAgo, status) in new[] { ("Late", 5, "Pending"), ("Served", 50, "Done"), ("Early", 30, "Pending") })
            Kiosk.Off(() => api.PostAsJsonAsync("api/CustomerSignIn/SignIn", new CustomerSignInDto
            {
                Phone = "5550000000", FirstName = name, Status = status, Time = DateTime.UtcNow.AddSeconds(-secondsAgo)
            })).EnsureSuccessStatusCode();

        kiosk.Do("go CustomerSignInListPage");

        var waitlist = Assert.IsType<CustomerSignInListViewModel>(kiosk.Page<CustomerSignInListPage>().BindingContext);
        Assert.Equal(new[] { (1, "Early"), (2, "Late") }, waitlist.WaitingCustomers.Select(c => (c.Position, c.FirstName)));
        // The new sign-in shows only after Refresh. The count of 3 leaves out the Done entry and
        // includes the new one.
        Kiosk.Off(() => api.PostAsJsonAsync("api/CustomerSignIn/SignIn", new CustomerSignInDto { Phone = "5550000001", FirstName = "New" }));
        kiosk.Do("tap Refresh");
        Assert.Equal(3, waitlist.CustomerCount);
    }

    [Fact]
    public void C6_ExceptionsAppHandsOverAreLogged()
    {
        using var kiosk = new Kiosk();

        // Repeated collections and finalizer waits let the lost task's finalizer raise the
        // unobserved-exception event, which the app must log as an error report.
        LoseFaultedTask();
        for (int i = 0; i < 3; i++)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        Assert.Contains(kiosk.Screen.Reports, line => line.StartsWith("log Error: Unobserved Task Exception") && line.Contains("lost on purpose"));
    }

    /// <summary>
    /// NoInlining keeps the task local to its own frame, so nothing in the test method holds it
    /// once this returns.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void LoseFaultedTask()
    {
        // Waits until the task has faulted without ever reading its exception, so the exception
        // stays unobserved.
        var task = Task.Run(() => throw new InvalidOperationException("lost on purpose"));
        while (!task.IsCompleted) Thread.Sleep(10);
    }
}
