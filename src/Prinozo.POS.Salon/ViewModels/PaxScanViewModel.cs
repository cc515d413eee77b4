/*
 * View model for a page that scans the local network for PAX payment terminals and lets the user
 * store one as the payment terminal. ScanAsync starts the discovery service's interactive scan,
 * and the service reports back through three events subscribed in the constructor. The progress,
 * found-terminal and subnet-request handlers move their work to the main thread. The
 * found-terminal and subnet-request handlers return the user's answer through the event args'
 * ResponseTask, which the scan can await. The scan's CancellationTokenSource is shared by
 * ScanAsync, CancelScanAsync, OnPageDisappearing and OnDisposing. OnDisposing unsubscribes the
 * handlers.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels.Base;

namespace Prinozo.POS.Salon.ViewModels;

public partial class PaxScanViewModel : BaseDisposableViewModel
{
    private readonly IPaxDiscoveryService _paxDiscoveryService;
    private readonly IDialogService _dialogService;
    private readonly ISettingService _settingService;
    /// <summary>
    /// Created at the start of ScanAsync's try block and disposed and nulled in its finally, so
    /// every other use goes through ?. and does nothing when no scan is running.
    /// </summary>
    private CancellationTokenSource? _scanCancellationTokenSource;

    [ObservableProperty]
    private bool _isScanning;

    [ObservableProperty]
    private string _scanProgress = "Ready to scan for PAX terminals";

    [ObservableProperty]
    private double _progressPercentage;

    [ObservableProperty]
    private int _scannedIPs;

    [ObservableProperty]
    private int _foundTerminals;

    [ObservableProperty]
    private int _totalIPs;

    [ObservableProperty]
    private string _networkInfo = string.Empty;

    [ObservableProperty]
    private DiscoveredPaxTerminal? _selectedTerminal;

    [ObservableProperty]
    private string _scanButtonText = "Start Scan";

    public ObservableCollection<DiscoveredPaxTerminal> DiscoveredTerminals { get; } = new();

    /// <summary>
    /// These computed properties have no backing observable fields, so the code raises
    /// OnPropertyChanged for them by hand after changing any value they read.
    /// </summary>
    public bool HasScanResults => ScannedIPs > 0 || FoundTerminals > 0 || TotalIPs > 0;
    public bool HasNetworkInfo => !string.IsNullOrEmpty(NetworkInfo);
    public bool HasDiscoveredTerminals => DiscoveredTerminals.Count > 0;
    public bool ShowEmptyState => !IsScanning && DiscoveredTerminals.Count == 0 && ScannedIPs == 0;
    public bool HasSelectedTerminal => SelectedTerminal != null;
    public string SelectedTerminalInfo => SelectedTerminal?.DetailedInfo ?? "None";

    public PaxScanViewModel(
        IPaxDiscoveryService paxDiscoveryService,
        IDialogService dialogService,
        ISettingService settingService)
    {
        _paxDiscoveryService = paxDiscoveryService;
        _dialogService = dialogService;
        _settingService = settingService;

        // Subscribe to discovery service events
        _paxDiscoveryService.ScanProgress += OnScanProgressChanged;
        _paxDiscoveryService.PaxTerminalFound += OnPaxTerminalFound;
        _paxDiscoveryService.SubnetScanRequest += OnSubnetScanRequest;
    }

    /// <summary>
    /// AllowConcurrentExecutions lets the command run again while a scan is still awaited, so the
    /// same button can cancel; otherwise the command would stay disabled until the first call
    /// returned.
    /// </summary>
    [RelayCommand(AllowConcurrentExecutions = true)]
    private async Task ScanAsync()
    {
        // The second invocation only requests cancellation and returns; the first invocation's
        // catch and finally blocks then reset the state.
        if (IsScanning)
        {
            await CancelScanAsync();
            return;
        }

        try
        {
            IsScanning = true;
            ScanButtonText = "Cancel Scan";
            DiscoveredTerminals.Clear();
            ScannedIPs = 0;
            FoundTerminals = 0;
            TotalIPs = 0;
            ProgressPercentage = 0;

            OnPropertyChanged(nameof(HasScanResults));
            OnPropertyChanged(nameof(HasDiscoveredTerminals));
            OnPropertyChanged(nameof(ShowEmptyState));

            _scanCancellationTokenSource = new CancellationTokenSource();
            
            // Use interactive discovery
            var foundTerminal = await _paxDiscoveryService.DiscoverPaxTerminalsInteractiveAsync(_scanCancellationTokenSource.Token);
            
            // The IP check avoids a duplicate, since OnPaxTerminalFound may already have added
            // this terminal while the scan was running.
            if (foundTerminal != null)
            {
                // Show the found terminal to the user (OnPaxTerminalFound has listed it already)
                if (!DiscoveredTerminals.Any(t => t.IpAddress == foundTerminal.IpAddress))
                    DiscoveredTerminals.Add(foundTerminal);
                ScanProgress = $"Scan complete. Found PAX terminal at {foundTerminal.IpAddress}.";
            }
            else
            {
                // No terminals found or user declined all
                ScanProgress = "Scan complete. No PAX terminals found on the network.";
                await _dialogService.ShowAlertAsync(
                    "No PAX terminals were discovered on your network. Please ensure your terminal is connected and powered on.",
                    "No Terminals Found");
            }
        }
        catch (OperationCanceledException)
        {
            // Reached when the token is cancelled from this command, from OnPageDisappearing or
            // from OnDisposing, provided the discovery service observes the token.
            ScanProgress = "Scan cancelled by user";
        }
        catch (Exception ex)
        {
            ScanProgress = "Scan failed due to an error";
            await _dialogService.ShowAlertAsync(
                $"Failed to scan for PAX terminals: {ex.Message}",
                "Scan Error");
        }
        finally
        {
            IsScanning = false;
            ScanButtonText = "Start Scan";
            // Disposing and nulling here ends the token source's life with the scan, so a later
            // cancel request finds nothing and does nothing.
            _scanCancellationTokenSource?.Dispose();
            _scanCancellationTokenSource = null;
            
            OnPropertyChanged(nameof(HasScanResults));
            OnPropertyChanged(nameof(HasDiscoveredTerminals));
            OnPropertyChanged(nameof(ShowEmptyState));
        }
    }

    [RelayCommand]
    private async Task SelectTerminalAsync(DiscoveredPaxTerminal? terminal)
    {
        // A null command parameter is ignored, leaving the current selection unchanged.
        if (terminal == null)
            return;

        SelectedTerminal = terminal;
        OnPropertyChanged(nameof(HasSelectedTerminal));
        OnPropertyChanged(nameof(SelectedTerminalInfo));

        // Ask user if they want to save this terminal as their payment terminal
        var result = await _dialogService.ShowConfirmationAsync(
            $"Would you like to set {terminal.IpAddress} (SN: {terminal.SerialNumber}) as your payment terminal?",
            "Set as Payment Terminal",
            "Yes",
            "No");

        // Declining only leaves the terminal selected in this view model; nothing is written to
        // settings.
        if (result)
        {
            try
            {
                // Update the payment setting with the selected terminal
                await SaveSelectedTerminalToSettingsAsync(terminal);
                
                await _dialogService.ShowAlertAsync(
                    $"Payment terminal has been set to {terminal.IpAddress} (SN: {terminal.SerialNumber}). Don't forget to save your settings!",
                    "Terminal Saved");
            }
            catch (Exception ex)
            {
                await _dialogService.ShowAlertAsync(
                    $"Failed to save terminal settings: {ex.Message}",
                    "Error");
            }
        }
    }

    /// <summary>
    /// Marked async but contains no await, so it completes synchronously; Cancel only signals the
    /// token, and the scan stops when the service reacts to it.
    /// </summary>
    private async Task CancelScanAsync()
    {
        _scanCancellationTokenSource?.Cancel();
        ScanProgress = "Cancelling scan...";
    }

    private async Task SaveSelectedTerminalToSettingsAsync(DiscoveredPaxTerminal terminal)
    {
        // The port is always 10009 and the register id is the terminal's serial number, whatever
        // else the discovery found.
        var paymentSetting = new PaymentSetting
        {
            IpAddress = terminal.IpAddress,
            Port = 10009,
            TerminalType = "PAX",
            TerminalName = $"PAX Terminal - {terminal.SerialNumber}",
            RegisterId = terminal.SerialNumber
        };

        await _settingService.SavePaymentSettingAsync(paymentSetting);
    }

    /// <summary>
    /// The service may raise this event off the UI thread; BeginInvokeOnMainThread queues the
    /// updates there without blocking the caller.
    /// </summary>
    private void OnScanProgressChanged(object? sender, PaxScanProgressEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            ScanProgress = $"Scanning... {e.ScannedIPs}/{e.TotalIPs} ({e.FoundTerminals} found) - {e.CurrentIP}";
            // Turns the event's 0–100 value into a 0–1 fraction, so 45 becomes 0.45.
            ProgressPercentage = e.ProgressPercentage / 100.0;
            ScannedIPs = e.ScannedIPs;
            FoundTerminals = e.FoundTerminals;
            TotalIPs = e.TotalIPs;
            // NetworkInfo is overwritten with the IP currently being probed on every progress
            // event.
            NetworkInfo = e.CurrentIP;
            
            OnPropertyChanged(nameof(HasScanResults));
            OnPropertyChanged(nameof(HasNetworkInfo));
        });
    }

    /// <summary>
    /// async void because it is an event handler. Exceptions thrown here are not seen by the
    /// service, which waits only on e.ResponseTask.
    /// </summary>
    private async void OnPaxTerminalFound(object? sender, PaxTerminalFoundEventArgs e)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // Add terminal to list
            if (!DiscoveredTerminals.Any(t => t.IpAddress == e.Terminal.IpAddress))
            {
                DiscoveredTerminals.Add(e.Terminal);
                OnPropertyChanged(nameof(HasDiscoveredTerminals));
                OnPropertyChanged(nameof(ShowEmptyState));
            }

            // Ask user if they want to use this terminal
            var result = await _dialogService.ShowConfirmationAsync(
                title: $"PAX Terminal Found: {e.Terminal.IpAddress}", message:
                $"Serial Number: {e.Terminal.SerialNumber}\nThis terminal is working (serial number retrieved successfully).\n\nWould you like to use this terminal?",
                Ok: "Use This Terminal",
                Cancel: "Continue Scanning");
            
            // Every path sets ResponseTask exactly once, and the second tuple element is always
            // false in this handler.
            if (result)
            {
                // User wants to use this terminal
                e.ResponseTask.SetResult((true, false));
            }
            else
            {
                // User wants to continue scanning
                e.ResponseTask.SetResult((false, false));
            }
        });
    }

    /// <summary>
    /// The placeholder is set only when NetworkInfo is empty, so a value left by an earlier scan is
    /// kept.
    /// </summary>
    public void OnPageAppearing()
    {
        // Initialize network info
        if (string.IsNullOrEmpty(NetworkInfo))
        {
            NetworkInfo = "PAX terminal scanner ready";
        }
    }

    /// <summary>
    /// This only requests cancellation; ScanAsync's own finally block resets the flags and disposes
    /// the token source.
    /// </summary>
    public void OnPageDisappearing()
    {
        // Cancel any ongoing scan when page disappears
        if (IsScanning)
        {
            _scanCancellationTokenSource?.Cancel();
        }
    }

    private void OnSubnetScanRequest(object? sender, SubnetScanRequestEventArgs e)
    {
        // The returned task is not awaited, so the handler returns at once; the service gets the
        // answer only when ResponseTask is set.
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            var result = await _dialogService.ShowConfirmationAsync(
                $"Scan subnet {e.SubnetRange}.x for PAX terminals?\n\nSubnet {e.SubnetIndex} of {e.TotalSubnets}",
                "Subnet Scan Request",
                "Yes, Scan",
                "Skip");

            // true means scan this subnet and false means skip it, matching the dialog's two
            // buttons.
            e.ResponseTask.SetResult(result);
        });
    }

    /// <summary>
    /// Unsubscribing stops the service from calling into a disposed view model and from keeping it
    /// referenced through its delegates.
    /// </summary>
    protected override void OnDisposing()
    {
        _scanCancellationTokenSource?.Cancel();
        _scanCancellationTokenSource?.Dispose();
        
        if (_paxDiscoveryService != null)
        {
            _paxDiscoveryService.ScanProgress -= OnScanProgressChanged;
            _paxDiscoveryService.PaxTerminalFound -= OnPaxTerminalFound;
            _paxDiscoveryService.SubnetScanRequest -= OnSubnetScanRequest;
        }
        
        ClearCollection(DiscoveredTerminals);
        base.OnDisposing();
    }
}
