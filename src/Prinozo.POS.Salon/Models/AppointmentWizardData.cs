/*
 * Accumulates the appointment wizard's choices and derives totals and display text from the
 * selected services.
 */
namespace Prinozo.POS.Salon.Models;

/// <summary>What the appointment wizard's steps have chosen so far; every step shares one instance.</summary>
public class AppointmentWizardData
{
    /// <summary>
    /// The list is get-only, so steps change it in place; the derived totals below are recomputed
    /// on every read, not stored.
    /// </summary>
    public List<ProductDto> SelectedServices { get; } = new();
    public DateTime SelectedDate { get; set; } = DateTime.Today;
    /// <summary>The chosen staff member; null means any staff member.</summary>
    public UserDto? SelectedStaff { get; set; }
    public TimeSpan? SelectedTime { get; set; }
    public int? CustomerId { get; set; }
    public string CustomerPhone { get; set; } = string.Empty;
    public string CustomerName { get; set; } = string.Empty;
    public string CustomerEmail { get; set; } = string.Empty;
    public string Notes { get; set; } = string.Empty;
    public bool SendConfirmationSms { get; set; } = true;
    public bool SendReminderSms { get; set; } = true;
    public bool SendReminderEmail { get; set; }

    /// <summary>
    /// An empty list gives zero, so DurationText reads '0 min'; for example, 45- and 30-minute
    /// services total 75.
    /// </summary>
    public TimeSpan TotalDuration => SelectedServices.Aggregate(TimeSpan.Zero, (sum, s) => sum + s.Duration);
    public decimal TotalPrice => SelectedServices.Sum(s => s.Price);
    public string ServicesText => SelectedServices.Count == 0 ? "No services" : string.Join(", ", SelectedServices.Select(s => s.Name));
    /// <summary>
    /// Truncates rather than rounds, so 90.5 minutes reads '90 min'.
    /// </summary>
    public string DurationText => $"{(int)TotalDuration.TotalMinutes} min";
    /// <summary>
    /// Formatted with the current culture's currency.
    /// </summary>
    public string PriceText => TotalPrice.ToString("C");
}
