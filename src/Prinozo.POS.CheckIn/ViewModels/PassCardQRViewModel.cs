/*
 * Holds the customer details, pass card link and QR image for a pass card screen as
 * toolkit-generated observable properties, so bound views refresh when they change. One
 * SetCustomerInfo call fills them all; before that the strings are empty and the image is null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using Prinozo.POS.CheckIn.ViewModels.Base;

namespace Prinozo.POS.CheckIn.ViewModels;

/// <summary>
/// ViewModel for Pass Card QR code display
/// </summary>
public partial class PassCardQRViewModel : BaseDisposableViewModel
{
    [ObservableProperty]
    private string customerName = string.Empty;

    [ObservableProperty]
    private string customerPhone = string.Empty;

    [ObservableProperty]
    private string passCardUrl = string.Empty;

    [ObservableProperty]
    private ImageSource? qRCodeImage;

    [ObservableProperty]
    private string emailMessage = string.Empty;

    public PassCardQRViewModel()
    {
    }

    /// <summary>
    /// Set customer information and QR code image
    /// </summary>
    public void SetCustomerInfo(string name, string phone, string url, ImageSource qrImage, bool emailSent)
    {
        CustomerName = name;
        CustomerPhone = phone;
        PassCardUrl = url;
        QRCodeImage = qrImage;
        // The flag only chooses between two fixed texts: a sent email gives a confirmation,
        // otherwise a reminder to add one.
        EmailMessage = emailSent ? 
            "📧 Download link also sent to your email" : 
            "💡 Add your email next time for backup delivery";
    }

    protected override void OnDisposing()
    {
        // Adds no cleanup here and defers to the base class.
        base.OnDisposing();
    }
}
