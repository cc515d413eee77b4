using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using Prinozo.POS.CheckIn.Converters;
using Prinozo.POS.CheckIn.Pages;
using Prinozo.POS.CheckIn.Services;
using Prinozo.POS.CheckIn.ViewModels;
using Xunit;

namespace CheckIn.Tests;

/// <summary>The rules the jobs rest on.</summary>
public class RuleTests
{
    [Theory]
    [InlineData("", "")]
    [InlineData("55", "(55")]
    [InlineData("5551", "(555) 1")]
    [InlineData("5551234", "(555) 123-4")]
    [InlineData("5551234567", "(555) 123-4567")]
    public void PhoneIsFormattedAsItIsTyped(string digits, string shown)
    {
        Assert.Equal(shown, CustomerSignInViewModel.FormatPhone(digits));
    }

    [Fact]
    public void VerifyIsOnOnlyForTenDigits()
    {
        using var kiosk = new Kiosk();
        var signIn = (CustomerSignInViewModel)kiosk.Page<CustomerSignInPage>().BindingContext;
        kiosk.Dial("555123456");
        Assert.False(signIn.CanVerify);
        kiosk.Dial("78");
        Assert.Equal("(555) 123-4567", signIn.FormattedPhone);
        Assert.True(signIn.CanVerify);
        kiosk.Do("tap Delete");
        Assert.False(signIn.CanVerify);
        kiosk.Do("tap Clear");
        Assert.Equal("", signIn.FormattedPhone);
    }

    [Fact]
    public void AppointmentCountsOnlyOnItsOwnDay()
    {
        using var kiosk = new Kiosk();
        var customers = kiosk.Screen.Services.GetRequiredService<ICustomerService>();
        var today = DateTime.Now.Date;

        var (hasToday, appointments) = Run(kiosk, () => customers.CheckAppointmentByPhoneAndDateAsync("5551234567", today));
        var (hasTomorrow, _) = Run(kiosk, () => customers.CheckAppointmentByPhoneAndDateAsync("5551234567", today.AddDays(1)));
        var (otherHas, _) = Run(kiosk, () => customers.CheckAppointmentByPhoneAndDateAsync("5559876543", today));

        Assert.True(hasToday);
        Assert.Equal("Mia Lopez", Assert.Single(appointments).Services![0].Staff!.FullName);
        Assert.False(hasTomorrow);
        Assert.False(otherHas);
    }

    [Fact]
    public void PreviousStepsBackACategoryAndLeavesFromTheFirst()
    {
        using var kiosk = new Kiosk("CheckInSelectionMode=category");
        kiosk.Dial("5559876543");
        kiosk.Do("tap Verify");
        var selection = (ServiceSelectionViewModel)kiosk.Page<ServiceSelectionPage>().BindingContext;
        selection.SelectedCategory = selection.Categories[1];

        kiosk.Do("tap Previous");
        Assert.Same(selection.Categories[0], selection.SelectedCategory);
        kiosk.Page<ServiceSelectionPage>();
        kiosk.Do("tap Previous");
        kiosk.Page<CustomerSignInPage>();
    }

    [Fact]
    public void ConvertersGiveWhatThePagesShow()
    {
        var culture = CultureInfo.InvariantCulture;
        Assert.Equal("C.", new MaskLastNameConverter().Convert("carter", typeof(string), null, culture));
        Assert.Equal("", new MaskLastNameConverter().Convert(null, typeof(string), null, culture));
        Assert.Equal("no", new BoolToTextConverter().Convert(false, typeof(string), "yes|no", culture));
        Assert.Equal(false, new InvertedBoolConverter().Convert(true, typeof(bool), null, culture));
        Assert.Equal(FontAttributes.Bold, new BoolToFontAttributesConverter().Convert(true, typeof(FontAttributes), null, culture));
        var inCollection = new IsItemInCollectionConverter { SelectedColor = Colors.Red, UnselectedColor = Colors.Gray };
        Assert.Equal(Colors.Red, inCollection.Convert("a", typeof(Color), new ObservableCollection<string> { "a" }, culture));
        Assert.Equal(Colors.Gray, inCollection.Convert("b", typeof(Color), new ObservableCollection<string> { "a" }, culture));
    }

    private static T Run<T>(Kiosk kiosk, Func<Task<T>> call)
    {
        Task<T>? task = null;
        kiosk.Screen.Loop.Post(_ => task = call(), null);
        while (task is not { IsCompleted: true }) kiosk.Screen.Loop.RunUntilQuiet(TimeSpan.FromMilliseconds(20));
        return task.Result;
    }
}
