using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Interface for managing application settings and configuration
/// </summary>
public interface ISettingService
{
    /// <summary>
    /// Gets all settings
    /// </summary>
    Task<IEnumerable<SettingDto>> GetAllAsync();

    /// <summary>
    /// Gets business information settings
    /// </summary>
    Task<BusinessInfo> GetBusinessInfoAsync();

    /// <summary>
    /// Gets payment configuration settings
    /// </summary>
    Task<PaymentSetting> GetPaymentSettingsAsync();
    
    /// <summary>
    /// Gets appointment configuration settings
    /// </summary>
    Task<AppointmentSetting> GetAppointmentSettingsAsync();
    
    /// <summary>
    /// Gets printer configuration settings
    /// </summary>
    Task<PrinterSetting> GetPrinterSettingsAsync();
    
    /// <summary>
    /// Gets SMS configuration settings for reminders
    /// </summary>
    Task<SmsSetting> GetSmsSettingsAsync();

    /// <summary>
    /// Gets a specific setting by name
    /// </summary>
    Task<SettingDto?> GetSettingByNameAsync(string name);
    
    /// <summary>
    /// Gets receipt configuration settings
    /// </summary>
    Task<ReceiptSetting> GetReceiptSettingsAsync();
    
    /// <summary>
    /// Gets permission configuration settings
    /// </summary>
    Task<PermissionSetting> GetPermissionSettingAsync();

    /// <summary>
    /// Saves or updates a printer setting
    /// </summary>
    Task SavePrinterSettingAsync(PrinterSetting printerSetting);

    /// <summary>
    /// Saves or updates the payment terminal setting
    /// </summary>
    Task SavePaymentSettingAsync(PaymentSetting paymentSetting);
}
