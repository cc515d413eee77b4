/*
 * Checks the kiosk's rules: how the phone number is formatted as digits arrive, when Verify turns
 * on, how Previous moves back through categories, and what each converter returns for the values
 * the pages bind.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Prinozo.POS.CheckIn.Converters;
using Prinozo.POS.CheckIn.Pages;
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
    public void PhoneIsFormattedAsItIsTyped(string digits, string shown)
    {
        // The bracket opens at the first digit and closes after three, so "5551" shows as "(555)
        // 1"; empty input stays empty.
        Assert.Equal(shown, CustomerSignInViewModel.FormatPhone(digits));
    }

    [Fact]
    public void VerifyIsOnOnlyForTenDigits()
    {
        using var kiosk = new Kiosk();
        var signIn = (CustomerSignInViewModel)kiosk.Page<CustomerSignInPage>().BindingContext;
        // Nine digits leave Verify off. The two taps that follow make eleven digits, yet the shown
        // number holds only ten, so the test expects the extra digit to be dropped.
        kiosk.Dial("555123456");
        Assert.False(signIn.CanVerify);
        kiosk.Dial("78");
        Assert.Equal("(555) 123-4567", signIn.FormattedPhone);
        Assert.True(signIn.CanVerify);
        kiosk.Do("tap Clear");
        Assert.Equal("", signIn.FormattedPhone);
    }

    [Fact]
    public void PreviousStepsBackACategoryAndLeavesFromTheFirst()
    {
        // Category mode makes the selection page step through categories, and Previous walks back
        // through them.
        using var kiosk = new Kiosk("CheckInSelectionMode=category");
        kiosk.Dial("5559876543");
        kiosk.Do("tap Verify");
        var selection = (ServiceSelectionViewModel)kiosk.Page<ServiceSelectionPage>().BindingContext;
        selection.SelectedCategory = selection.Categories[1];

        kiosk.Do("tap Previous");
        Assert.Same(selection.Categories[0], selection.SelectedCategory);
        kiosk.Page<ServiceSelectionPage>();
        // On the first category, Previous leaves the selection page for the sign-in page.
        kiosk.Do("tap Previous");
        kiosk.Page<CustomerSignInPage>();
    }

    [Fact]
    public void ConvertersGiveWhatThePagesShow()
    {
        var culture = CultureInfo.InvariantCulture;
        Assert.Equal("C.", new MaskLastNameConverter().Convert("carter", typeof(string), null, culture));
        Assert.Equal("", new MaskLastNameConverter().Convert(null, typeof(string), null, culture));
        // The parameter holds the true and false texts split by '|'; false picks the second.
        Assert.Equal("no", new BoolToTextConverter().Convert(false, typeof(string), "yes|no", culture));
        Assert.Equal(false, new InvertedBoolConverter().Convert(true, typeof(bool), null, culture));
        Assert.Equal(FontAttributes.Bold, new BoolToFontAttributesConverter().Convert(true, typeof(FontAttributes), null, culture));
        var inCollection = new IsItemInCollectionConverter { SelectedColor = Colors.Red, UnselectedColor = Colors.Gray };
        Assert.Equal(Colors.Red, inCollection.Convert("a", typeof(Color), new ObservableCollection<string> { "a" }, culture));
        Assert.Equal(Colors.Gray, inCollection.Convert("b", typeof(Color), new ObservableCollection<string> { "a" }, culture));
    }

}
