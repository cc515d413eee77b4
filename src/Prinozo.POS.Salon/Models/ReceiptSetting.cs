/*
 * Receipt settings; the only one held is a review URL.
 */
namespace Prinozo.POS.Salon.Models;

public class ReceiptSetting
{
    public string ReviewUrl { get; set; }
}
