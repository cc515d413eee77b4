/*
 * Builds the list of pending customer sign-ins for the current local business day and exposes it
 * to the view. LoadWaitlistAsync fetches sessions by status and date, orders them by sign-in time,
 * numbers them from 1 and maps each into a WaitingCustomerModel. It then swaps in the new
 * collection. Failures are logged and shown as an alert, and the loading indicator is hidden
 * either way. RefreshAsync runs the same load with IsRefreshing set true before and false after.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prinozo.POS.CheckIn.ViewModels.Base;
using Prinozo.POS.CheckIn.Services;
using Prinozo.DataModels.Dto;
using Microsoft.Extensions.Logging;

namespace Prinozo.POS.CheckIn.ViewModels;

public partial class CustomerSignInListViewModel : BaseLoadingViewModel
{
    private readonly ICustomerService _customerService;
    private readonly ITimeService _timeService;
    private readonly ILogger<CustomerSignInListViewModel> _logger;
    
    [ObservableProperty]
    private ObservableCollection<WaitingCustomerModel> _waitingCustomers = new();
    
    [ObservableProperty]
    private bool _isRefreshing;
    
    /// <summary>
    /// Derived value, so it raises no change notification by itself; LoadWaitlistAsync raises it
    /// after replacing the collection.
    /// </summary>
    public int CustomerCount => WaitingCustomers?.Count ?? 0;
    
    public CustomerSignInListViewModel(ICustomerService customerService, ITimeService timeService, ILogger<CustomerSignInListViewModel> logger)
    {
        _customerService = customerService;
        _timeService = timeService;
        _logger = logger;
    }

    public async Task LoadWaitlistAsync()
    {
        try
        {
            ShowLoading("Loading waitlist...");
            
            // Determine business day (use local date).
            var businessDay = _timeService.GetLocalNow().Date;
            
            // Get all pending sign-ins for today (using business date)
            var sessions = await _customerService.GetSignInsByStatusAndDateAsync("Pending", businessDay);
            
            var waitingList = new ObservableCollection<WaitingCustomerModel>();
            
            if (sessions != null)
            {
                int position = 1;
                // Ascending order makes Position 1 the earliest sign-in.
                foreach (var session in sessions.OrderBy(s => s.Time))
                {
                    // Always convert times from storage to device local for display
                    var signInLocal = _timeService.ToLocalTimeSafe(session.Time);
                    var waitTimeMinutes = (_timeService.GetLocalNow() - signInLocal).TotalMinutes;
                    
                    var waitingCustomer = new WaitingCustomerModel
                    {
                        Position = position++,
                        Id = session.Id,
                        FirstName = session.FirstName ?? "Unknown",
                        LastName = session.LastName ?? "Customer",
                        Phone = session.Phone,
                        SignInTime = signInLocal,
                        Request = session.Request,
                        HasRequest = !string.IsNullOrWhiteSpace(session.Request),
                        HasAppointment = session.IsAppointment
                    };
                    
                    waitingList.Add(waitingCustomer);
                }
            }
            
            // Assigns a new collection instead of refilling the old one; a null result leaves the
            // list empty.
            WaitingCustomers = waitingList;
            OnPropertyChanged(nameof(CustomerCount));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error loading waitlist");
            await Shell.Current.DisplayAlert("Error", "Failed to load waitlist. Please try again.", "OK");
        }
        finally
        {
            HideLoading();
        }
    }

    [RelayCommand]
    private async Task RefreshAsync()
    {
        IsRefreshing = true;
        await LoadWaitlistAsync();
        // Reached after load failures too, because LoadWaitlistAsync catches its own load
        // exceptions.
        IsRefreshing = false;
    }
}
