/*
 * Builds a PNG QR code from the "url" navigation parameter and hands it, with the name, formatted
 * phone and email-sent flag, to the view model. The buttons go to the waitlist or jump back to the
 * sign-in start page. Leaving the page disposes the view model.
 */
using Prinozo.POS.CheckIn.ViewModels;
using QRCoder;

namespace Prinozo.POS.CheckIn.Pages;

/// <summary>
/// Shown after a check-in: the customer's name and phone and a QR code of their pass card link.
/// Navigation parameters: name, phone, url, emailSent.
/// </summary>
public partial class PassCardQRPage : ContentPage, IQueryAttributable
{
    private readonly PassCardQRViewModel _viewModel;

    public PassCardQRPage(PassCardQRViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The indexer requires the url, name and phone keys; a missing key throws
        // KeyNotFoundException.
        var url = query["url"].ToString()!;
        using var generator = new QRCodeGenerator();
        // Error correction level Q with 10 pixels per QR module; the PNG bytes are kept in memory
        // for the image source.
        var png = new PngByteQRCode(generator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q)).GetGraphic(10);
        // The phone is formatted with the sign-in keypad's rule, and emailSent counts only when it
        // is a boxed true; a string "true" reads as false.
        _viewModel.SetCustomerInfo(query["name"].ToString()!, CustomerSignInViewModel.FormatPhone(query["phone"].ToString()),
            url, ImageSource.FromStream(() => new MemoryStream(png)), query["emailSent"] is true);
    }

    private async void OnWaitlistClicked(object? sender, EventArgs e)
    {
        await Shell.Current.GoToAsync(nameof(CustomerSignInListPage));
    }

    private async void OnDoneClicked(object? sender, EventArgs e)
    {
        // The "//" prefix makes this an absolute route, which replaces the navigation stack with
        // the sign-in page instead of pushing on top of it.
        await Shell.Current.GoToAsync($"//{nameof(CustomerSignInPage)}");
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);
        // Runs on any navigation away, including to the waitlist.
        _viewModel.Dispose();
    }
}
