/*
 * Drives a salon screen that asks an AI optimization service for advice on fitting a new
 * appointment into a chosen day. It can also copy that advice to the clipboard. The optimize
 * command first checks that the AI service is available. It then loads that date's appointments
 * and the staff list, passes them with the request text to the optimization service, and shows the
 * suggestion text plus up to five conflict-free start times. The copy command reads the text and
 * slots the last run left behind, so it is meant to follow an optimization. IsOptimizing blocks
 * overlapping runs and feeds the derived IsNotOptimizing flag.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prinozo.POS.Salon.Services;
using System.Collections.ObjectModel;

namespace Prinozo.POS.Salon.ViewModels;

/// <summary>
/// ViewModel for AI-powered appointment optimization
/// </summary>
public partial class AIAppointmentOptimizationViewModel : ObservableObject
{
    /// <summary>
    /// Injected services are set once in the constructor and only read by the commands afterwards.
    /// </summary>
    private readonly IDeepSeekService _deepSeekService;
    private readonly IAppointmentService _appointmentService;
    private readonly IDialogService _dialogService;
    private readonly IMenuService _menuService;
    private readonly AIOptimizationService _aiOptimizationService;

    /// <summary>
    /// The generated SelectedDate property picks which day's appointments are loaded and is printed
    /// in the copied text.
    /// </summary>
    [ObservableProperty]
    private DateTime selectedDate = DateTime.Today;

    [ObservableProperty]
    private string newAppointmentRequest = string.Empty;

    [ObservableProperty]
    private bool isOptimizing;

    [ObservableProperty]
    private string optimizationResult = string.Empty;

    /// <summary>
    /// Holds display-formatted start times, not slot objects, and is cleared at the start of every
    /// optimization run.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<string> recommendedTimeSlots = new();

    /// <summary>
    /// Has no backing field, so bindings learn of changes only through OnIsOptimizingChanged.
    /// </summary>
    public bool IsNotOptimizing => !IsOptimizing;

    public AIAppointmentOptimizationViewModel(
        IDeepSeekService deepSeekService,
        IAppointmentService appointmentService,
        IDialogService dialogService,
        IMenuService menuService,
        AIOptimizationService aiOptimizationService)
    {
        _deepSeekService = deepSeekService;
        _appointmentService = appointmentService;
        _dialogService = dialogService;
        _menuService = menuService;
        _aiOptimizationService = aiOptimizationService;

        // Initialize empty string properties to prevent null reference warnings
        NewAppointmentRequest = string.Empty;
    }

    /// <summary>
    /// The toolkit calls this after IsOptimizing changes; without it, controls bound to
    /// IsNotOptimizing would keep a stale value.
    /// </summary>
    partial void OnIsOptimizingChanged(bool value)
    {
        OnPropertyChanged(nameof(IsNotOptimizing));
    }

    /// <summary>
    /// The toolkit generates GetOptimizationCommand from this method, dropping the Async suffix.
    /// </summary>
    [RelayCommand]
    private async Task GetOptimizationAsync()
    {
        // A second tap while a run is in progress returns at once instead of starting another
        // request.
        if (IsOptimizing)
            return;

        try
        {
            // Results are cleared before any await, so output from an earlier date never appears
            // next to a new request.
            IsOptimizing = true;
            OptimizationResult = string.Empty;
            RecommendedTimeSlots.Clear();

            // Check AI service availability
            var isAvailable = await _deepSeekService.IsServiceAvailableAsync();
            if (!isAvailable)
            {
                OptimizationResult = "⚠️ AI Service Unavailable\n\n" +
                                   "The AI optimization service is currently unavailable. " +
                                   "Please try again later or contact support if the issue persists.";
                await _dialogService.ShowAlertAsync("AI optimization service is currently unavailable.", "Service Unavailable");
                // This early return still passes through finally, which clears IsOptimizing.
                return;
            }

            // Get current appointments and staff data
            var appointments = await _appointmentService.GetAppointmentsByDateAsync(SelectedDate);
            var staffMembers = await _appointmentService.GetStaffMembersAsync();

            // Get optimization from the optimization service
            var optimizationResult = await _aiOptimizationService.OptimizeAppointmentAsync(
                NewAppointmentRequest,
                SelectedDate,
                appointments,
                staffMembers);

            if (optimizationResult.IsSuccess)
            {
                OptimizationResult = optimizationResult.OptimizationSuggestions;

                // Update recommended time slots
                foreach (var slot in optimizationResult.OptimalTimeSlots.Where(t => !t.HasConflicts).Take(5))
                {
                    // For example, a start time of 14:30 is shown as "2:30 PM"; the AM/PM marker
                    // follows the current culture.
                    RecommendedTimeSlots.Add(slot.StartTime.ToString("h:mm tt"));
                }
            }
            else
            {
                // On a failed result the error appears only in the result text, with no alert.
                OptimizationResult = $"Error: {optimizationResult.ErrorMessage}";
            }

            await _dialogService.ShowToastAsync("AI optimization completed successfully!", ToastDuration.Short);
        }
        catch (Exception ex)
        {
            OptimizationResult = $"Error getting AI optimization: {ex.Message}";
            await _dialogService.ShowAlertAsync($"Failed to get AI optimization: {ex.Message}", "AI Error");
        }
        finally
        {
            // Runs on every path, including the unavailable-service return and exceptions, so the
            // command becomes usable again.
            IsOptimizing = false;
        }
    }

    [RelayCommand]
    private async Task CopySuggestionsAsync()
    {
        try
        {
            // After a failed run the result holds the error message, so that text can be copied
            // too.
            if (string.IsNullOrEmpty(OptimizationResult))
            {
                await _dialogService.ShowAlertAsync("No suggestions available to copy.", "Nothing to Copy");
                return;
            }

            var suggestions = $"AI Appointment Optimization Suggestions for {SelectedDate:yyyy-MM-dd}\n\n" +
                            $"Request: {NewAppointmentRequest}\n\n" +
                            $"Suggestions:\n{OptimizationResult}";

            // The slots section is added only when at least one slot exists, joined like "9:00 AM,
            // 10:30 AM".
            if (RecommendedTimeSlots.Count > 0)
            {
                suggestions += $"\n\nRecommended Time Slots:\n{string.Join(", ", RecommendedTimeSlots)}";
            }

            // Any clipboard failure is caught below and reported as an alert.
            await Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.SetTextAsync(suggestions);
            await _dialogService.ShowToastAsync("Suggestions copied to clipboard!", ToastDuration.Short);
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync($"Failed to copy suggestions: {ex.Message}", "Copy Error");
        }
    }

    /// <summary>
    /// Get salon services from menu service
    /// </summary>
    private async Task<List<string>> GetSalonServicesAsync()
    {
        try
        {
            var menuItems = await _menuService.GetActiveProductsAsync();
            return menuItems
                .Where(p => p.Active && !p.Deleted)
                .Select(p => p.Name)
                .OrderBy(name => name)
                .ToList();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error getting salon services: {ex.Message}");
            return new List<string>();
        }
    }
}
