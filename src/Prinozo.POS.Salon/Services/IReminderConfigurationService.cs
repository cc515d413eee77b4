using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Interface for managing SMS reminder configuration in memory
/// </summary>
public interface IReminderConfigurationService
{
    /// <summary>
    /// Gets current SMS reminder settings
    /// </summary>
    SmsReminderSettings GetSettings();
    
    /// <summary>
    /// Updates SMS reminder settings in memory
    /// </summary>
    void UpdateSettings(SmsReminderSettings settings);
    
    /// <summary>
    /// Sets whether reminders are enabled or not
    /// </summary>
    void SetEnabled(bool enabled);
    
    /// <summary>
    /// Sets how many hours before appointment to send reminders
    /// </summary>
    void SetHoursBeforeAppointment(int hours);
    
    /// <summary>
    /// Gets human-readable status information
    /// </summary>
    string GetStatusInfo();
}
