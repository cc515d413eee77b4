// Stand-in for the SMS gateway the salon sends appointment texts through (no gateway can be reached here):
// each message is recorded in SmsService.Sent and written to the console instead of being sent.
// Built into the salon app (Prinozo.POS.Salon.csproj links this file).
namespace Prinozo.POS.Salon.Services;

public class SmsService : ISmsService
{
    /// <summary>Every message "sent": (phone number as formatted, text).</summary>
    public static List<(string Phone, string Text)> Sent { get; } = new();

    public Task<bool> SendAppointmentConfirmationAsync(string phoneNumber, string customerName, DateTime appointmentDateTime,
        List<string> services, string techName, string businessName) =>
        SendDirectSmsAsync(phoneNumber, $"Hi {customerName}, your appointment at {businessName} on {appointmentDateTime:ddd MMM d} at {appointmentDateTime:h:mm tt} " +
            $"({string.Join(", ", services)}{(string.IsNullOrEmpty(techName) ? "" : $" with {techName}")}) is confirmed.");

    public Task<bool> SendAppointmentReminderAsync(string phoneNumber, string customerName, DateTime appointmentDateTime, string businessName) =>
        SendDirectSmsAsync(phoneNumber, $"Hi {customerName}, a reminder of your appointment at {businessName} on {appointmentDateTime:ddd MMM d} at {appointmentDateTime:h:mm tt}.");

    public bool IsValidPhoneNumber(string phoneNumber) => phoneNumber.Count(char.IsDigit) is 10 or 11;

    public Task<bool> SendDirectSmsAsync(string phoneNumber, string message)
    {
        if (!IsValidPhoneNumber(phoneNumber))
            return Task.FromResult(false);
        lock (Sent)
            Sent.Add((FormatPhoneNumber(phoneNumber), message));
        Console.WriteLine($"[SMS to {FormatPhoneNumber(phoneNumber)}] {message}");
        return Task.FromResult(true);
    }

    public string FormatPhoneNumber(string phoneNumber, string countryCode = "US")
    {
        var digits = new string(phoneNumber.Where(char.IsDigit).ToArray());
        return digits.Length == 10 ? $"+1{digits}" : $"+{digits}";
    }
}
