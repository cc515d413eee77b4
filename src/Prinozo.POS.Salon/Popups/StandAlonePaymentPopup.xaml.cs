/*
 * Shows payment entry fields and closes with a result object that tells a cancel from a confirmed
 * payment.
 */
using CommunityToolkit.Maui.Views;

namespace Prinozo.POS.Salon.Popups;

public partial class StandAlonePaymentPopup : Popup
{
    public StandAlonePaymentPopup()
    {
        InitializeComponent();
    }

    private void OnCancelClicked(object sender, EventArgs e)
    {
        // Cancel still returns a result, with Confirmed false and both detail fields left null.
        var result = new StandAlonePaymentResult
        {
            Confirmed = false
        };
        Close(result);
    }

    private void OnProcessPaymentClicked(object sender, EventArgs e)
    {
        // Null or empty entries become fixed placeholders, so a confirmed result never holds null
        // or empty details; whitespace passes through.
        var result = new StandAlonePaymentResult
        {
            Last4Digits = string.IsNullOrEmpty(Last4DigitsEntry.Text) ? "0000" : Last4DigitsEntry.Text,
            ExternalInfo = string.IsNullOrEmpty(ExternalInfoEntry.Text) ? "n/a" : ExternalInfoEntry.Text,
            Confirmed = true
        };
        Close(result);
    }

    public class StandAlonePaymentResult
    {
        public string Last4Digits { get; set; }
        public string ExternalInfo { get; set; }
        public bool Confirmed { get; set; }
    }
}
