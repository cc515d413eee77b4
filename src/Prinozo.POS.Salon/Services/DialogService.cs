/*
 * Shows dialogs on the current page: the shell if there is one, otherwise the first window's page,
 * and it throws when neither exists. Each dialog call runs through OnMainThread, which hands back
 * the dialog's own task. The amount and payment prompts build on the plain prompt by parsing its
 * text.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;

namespace Prinozo.POS.Salon.Services;

/// <summary>Alerts, prompts and choices shown over the current shell page, on the main thread.</summary>
public class DialogService : IDialogService
{
    private static Page CurrentPage =>
        (Page?)Shell.Current ?? Application.Current?.Windows.FirstOrDefault()?.Page
        ?? throw new InvalidOperationException("No page is shown.");

    private static Task<T> OnMainThread<T>(Func<Task<T>> show) => MainThread.InvokeOnMainThreadAsync(show);

    public Task<string> ShowInputAsync(string title, string message, string defaultValue, string submitText, string cancelText) =>
        OnMainThread(() => CurrentPage.DisplayPromptAsync(title, message, submitText, cancelText, initialValue: defaultValue));

    public Task<string> ShowPasswordInputAsync(string title, string message, string defaultValue, string submitText, string cancelText) =>
        OnMainThread(() => CurrentPage.DisplayPromptAsync(title, message, submitText, cancelText, initialValue: defaultValue, keyboard: Keyboard.Numeric));

    /// <summary>Asks for the amount to pay; null when cancelled or not a number.</summary>
    public async Task<PaymentDto> ShowPaymentDialogAsync(PaymentParameters parameters)
    {
        var amount = await ShowFinancialPromptAsync("Amount to pay", "Payment");
        // Any amount above zero becomes both the base and the authorized amount, stamped with
        // local time. For example, "25" gives 25 and 25. Zero or a negative amount also gives
        // null.
        return amount > 0 ? new PaymentDto { BaseAmount = amount, AuthorizedAmount = amount, Time = DateTime.Now } : null!;
    }

    /// <summary>
    /// The lambda returns true only because OnMainThread needs a typed result, and that value is
    /// ignored.
    /// </summary>
    public Task ShowAlertAsync(string message, string title) =>
        OnMainThread(async () => { await CurrentPage.DisplayAlertAsync(title, message, "OK"); return true; });

    public Task<bool> ShowConfirmationAsync(string message, string title, string Ok = "OK", string Cancel = "Cancel") =>
        OnMainThread(() => CurrentPage.DisplayAlertAsync(title, message, Ok, Cancel));

    /// <summary>
    /// A message is appended under the title after a newline, so "Pay" and "Card?" become one
    /// title, "Pay\nCard?". An empty message leaves the title alone.
    /// </summary>
    public Task<string> ShowSelectOption(string title, string message, string cancel, params string[] options) =>
        OnMainThread(() => CurrentPage.DisplayActionSheetAsync(string.IsNullOrEmpty(message) ? title : $"{title}\n{message}", cancel, null, options));

    public Task ShowToastAsync(string message, ToastDuration duration = ToastDuration.Short) =>
        Toast.Make(message, duration).Show();

    public Task<string> ShowPromptAsync(string message, string title, string defaultValue = "") =>
        OnMainThread(() => CurrentPage.DisplayPromptAsync(title, message, initialValue: defaultValue));

    /// <summary>Asks for an amount; 0 when cancelled or not a number.</summary>
    public async Task<decimal> ShowFinancialPromptAsync(string message, string title, decimal defaultValue = 0)
    {
        // The default is shown with two decimals, e.g. 12.5 as "12.50". A cancelled prompt yields
        // null text, which fails TryParse and returns 0. Parsing follows the current culture.
        var text = await OnMainThread(() => CurrentPage.DisplayPromptAsync(title, message, initialValue: defaultValue.ToString("0.00"), keyboard: Keyboard.Numeric));
        return decimal.TryParse(text, out var amount) ? amount : 0;
    }
}
