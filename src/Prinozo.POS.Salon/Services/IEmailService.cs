using Prinozo.DataModels.Dto;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Interface for email operations (SMTP only)
/// </summary>
public interface IEmailService
{
    /// <summary>
    /// Sends an appointment confirmation email
    /// </summary>
    /// <param name="customerEmail">Customer's email address</param>
    /// <param name="appointment">Appointment details</param>
    /// <param name="businessName">Business name</param>
    /// <returns>True if email sent successfully</returns>
    Task<bool> SendAppointmentConfirmationAsync(string customerEmail, AppointmentDto appointment, string businessName);

    /// <summary>
    /// Sends an appointment reminder email
    /// </summary>
    /// <param name="customerEmail">Customer's email address</param>
    /// <param name="appointment">Appointment details</param>
    /// <param name="businessName">Business name</param>
    /// <returns>True if email sent successfully</returns>
    Task<bool> SendAppointmentReminderAsync(string customerEmail, AppointmentDto appointment, string businessName);

    /// <summary>
    /// Sends a generic email
    /// </summary>
    /// <param name="to">Recipient email address</param>
    /// <param name="subject">Email subject</param>
    /// <param name="body">Email body (HTML)</param>
    /// <returns>True if email sent successfully</returns>
    Task<bool> SendEmailAsync(string to, string subject, string body);

    /// <summary>
    /// Validates an email address format
    /// </summary>
    /// <param name="email">Email address to validate</param>
    /// <returns>True if email format is valid</returns>
    bool IsValidEmail(string email);
}
