/*
 * Declares the app's dialog prompts, covering text, password, numeric and option input, alerts,
 * confirmations, toasts and a payment dialog. Every member returns a Task, so callers await the
 * outcome.
 */
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services;

public interface IDialogService
{
    Task<string> ShowInputAsync(string title, string message, string defaultValue, string submitText, string cancelText);
    Task<string> ShowPasswordInputAsync(string title, string message, string defaultValue, string submitText, string cancelText);
    /// <summary>
    /// Takes a PaymentParameters bundle and yields the captured PaymentDto.
    /// </summary>
    Task<PaymentDto> ShowPaymentDialogAsync(PaymentParameters parameters);
    Task ShowAlertAsync(string message, string title);
    /// <summary>
    /// Button labels default to "OK" and "Cancel". The parameters are named Ok and Cancel, which
    /// matters for named arguments.
    /// </summary>
    Task<bool> ShowConfirmationAsync(string message, string title, string Ok = "OK", string Cancel = "Cancel");
    /// <summary>
    /// options is a params array, so choices can be listed inline after the cancel label.
    /// </summary>
    Task<string> ShowSelectOption(string title, string message, string cancel, params string[] options);
    Task ShowToastAsync(string message, CommunityToolkit.Maui.Core.ToastDuration duration = CommunityToolkit.Maui.Core.ToastDuration.Short);
    Task<string> ShowPromptAsync(string message, string title, string defaultValue = "");
    Task<decimal> ShowFinancialPromptAsync(string message, string title, decimal defaultValue = 0);
}
