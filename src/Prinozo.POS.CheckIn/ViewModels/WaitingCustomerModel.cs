namespace Prinozo.POS.CheckIn.ViewModels;

/// <summary>
/// One customer on today's waitlist, numbered by sign-in order.
/// </summary>
public class WaitingCustomerModel
{
    public int Position { get; set; }
    public int Id { get; set; }
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public DateTime SignInTime { get; set; }
    public string? Request { get; set; }
    public bool HasRequest { get; set; }
    public bool HasAppointment { get; set; }
}
