namespace Prinozo.POS.Salon.Services
{
	/// <summary>
	/// Contract for customer text messages; send methods report success as a bool rather than
	/// throwing.
	/// </summary>
	public interface ISmsService
	{
		/// <summary>
		/// Sends appointment confirmation SMS
		/// </summary>
		Task<bool> SendAppointmentConfirmationAsync(
			string phoneNumber,
			string customerName,
			DateTime appointmentDateTime,
			List<string> services,
			string techName,
			string businessName);

		/// <summary>
		/// Sends appointment reminder SMS
		/// </summary>
		Task<bool> SendAppointmentReminderAsync(
			string phoneNumber,
			string customerName,
			DateTime appointmentDateTime,
			string businessName);

		/// <summary>
		/// Validates phone number format
		/// </summary>
		bool IsValidPhoneNumber(string phoneNumber);

		/// <summary>
		/// Sends a direct SMS message
		/// </summary>
		Task<bool> SendDirectSmsAsync(string phoneNumber, string message);

		/// <summary>
		/// Formats phone number for SMS sending
		/// </summary>
		string FormatPhoneNumber(string phoneNumber, string countryCode = "US");
	}
}
