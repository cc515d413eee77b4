/*
 * Drives a printer-discovery page. The scan command starts the discovery service's interactive
 * search under a cancellation token. The service reports back through three events, each handled
 * on the main thread: progress events update the counters and text, while printer-found and
 * subnet-request events show dialogs and complete the event's response task with the user's
 * answer. The scan ends either with a returned printer, which is offered for a test print, or with
 * a no-printers alert, and its finally block resets the scanning state. Choosing a printer can
 * write its address and port into the stored printer settings. The computed Has/Show properties
 * get no generated notifications, so the code raises them by hand after the values they read
 * change.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Services;
using Prinozo.POS.Salon.ViewModels.Base;
using Microsoft.Maui.ApplicationModel;

namespace Prinozo.POS.Salon.ViewModels;

public partial class PrinterScanViewModel : BaseDisposableViewModel
{
    private readonly IPrinterDiscoveryService _printerDiscoveryService;
    private readonly IDialogService _dialogService;
    private readonly ISettingService _settingService;
    /// <summary>
    /// Exists only while a scan runs: ScanAsync creates it and its finally disposes and nulls it,
    /// so null means there is nothing to cancel.
    /// </summary>
    private CancellationTokenSource? _scanCancellationTokenSource;

    /// <summary>
    /// Also acts as the scan toggle: while it is true, another ScanAsync call cancels the scan
    /// instead of starting a second one.
    /// </summary>
    [ObservableProperty]
    private bool isScanning;

    [ObservableProperty]
    private string scanProgress = "Ready to scan for printers";

    /// <summary>
    /// Holds a fraction from 0 to 1, because OnScanProgressChanged divides the service's percentage
    /// by 100.
    /// </summary>
    [ObservableProperty]
    private double progressPercentage;

    [ObservableProperty]
    private int scannedIPs;

    [ObservableProperty]
    private int foundPrinters;

    [ObservableProperty]
    private int totalIPs;

    /// <summary>
    /// Written by RefreshNetworkInfo, by every progress event with the current IP, and by
    /// OnPageAppearing when it is empty.
    /// </summary>
    [ObservableProperty]
    private string networkInfo = string.Empty;

    [ObservableProperty]
    private DiscoveredPrinter? selectedPrinter;

    [ObservableProperty]
    private string scanButtonText = "Start Scan";

    public ObservableCollection<DiscoveredPrinter> DiscoveredPrinters { get; } = new();

    public bool HasScanResults => ScannedIPs > 0 || FoundPrinters > 0 || TotalIPs > 0;
    public bool HasNetworkInfo => !string.IsNullOrEmpty(NetworkInfo);
    public bool HasDiscoveredPrinters => DiscoveredPrinters.Count > 0;
    /// <summary>
    /// Shows only when idle, with nothing listed and nothing scanned. After a scan that checked 254
    /// addresses and found none, ScannedIPs is 254, so the empty state stays hidden.
    /// </summary>
    public bool ShowEmptyState => !IsScanning && DiscoveredPrinters.Count == 0 && ScannedIPs == 0;
    public bool HasSelectedPrinter => SelectedPrinter != null;
    public string SelectedPrinterInfo => SelectedPrinter?.DisplayName ?? "None";

    public PrinterScanViewModel(
        IPrinterDiscoveryService printerDiscoveryService,
        IDialogService dialogService,
        ISettingService settingService)
    {
        // The handlers subscribed below stay attached until OnDisposing removes them.
        _printerDiscoveryService = printerDiscoveryService;
        _dialogService = dialogService;
        _settingService = settingService;

        // Subscribe to progress events
        _printerDiscoveryService.ScanProgress += OnScanProgressChanged;
        _printerDiscoveryService.PrinterFound += OnPrinterFound;
        _printerDiscoveryService.SubnetScanRequest += OnSubnetScanRequest;
    }

    /// <summary>Builds the view model from the app's services (pages made without a container).</summary>
    public PrinterScanViewModel()
        : this(ViewModelLocator.Get<IPrinterDiscoveryService>(), ViewModelLocator.Get<IDialogService>(), ViewModelLocator.Get<ISettingService>())
    {
    }

    /// <summary>Shows this device's IPv4 addresses, the networks a scan looks at.</summary>
    [RelayCommand]
    private void RefreshNetworkInfo()
    {
        // Keeps only IPv4 unicast addresses from interfaces whose status is Up, so IPv6 addresses
        // and down adapters are dropped.
        var addresses = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
            .SelectMany(n => n.GetIPProperties().UnicastAddresses)
            .Where(a => a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            .Select(a => a.Address.ToString());
        // If no address qualifies, the joined list is empty and the text ends after the colon.
        NetworkInfo = $"This device: {string.Join(", ", addresses)}";
    }

    /// <summary>
    /// Only signals the token; the running ScanAsync call does the state reset in its own finally
    /// block.
    /// </summary>
    [RelayCommand]
    private Task StopScanAsync() => CancelScanAsync();

    /// <summary>
    /// Concurrent executions keep the command enabled during a scan, so pressing the same button
    /// again reaches the IsScanning branch and cancels.
    /// </summary>
    [RelayCommand(AllowConcurrentExecutions = true)]
    private async Task ScanAsync()
    {
        // The second call returns at once, and the first call finishes and does the cleanup.
        if (IsScanning)
        {
            await CancelScanAsync();
            return;
        }

        try
        {
            IsScanning = true;
            ScanButtonText = "Cancel Scan";
            // Old results and counters are cleared before the new token exists, so a new scan
            // never shows the previous one's numbers.
            DiscoveredPrinters.Clear();
            ScannedIPs = 0;
            FoundPrinters = 0;
            TotalIPs = 0;
            ProgressPercentage = 0;

            OnPropertyChanged(nameof(HasScanResults));
            OnPropertyChanged(nameof(HasDiscoveredPrinters));
            OnPropertyChanged(nameof(ShowEmptyState));

            // A cancel arriving before this line finds a null source and does nothing.
            _scanCancellationTokenSource = new CancellationTokenSource();

            // Use the interactive discovery method
            var discoveredPrinter = await _printerDiscoveryService.DiscoverPrintersInteractiveAsync(
                _scanCancellationTokenSource.Token);

            // Handle the result
            if (discoveredPrinter != null)
            {
                // User found a printer - add it to the list (OnPrinterFound has listed it already)
                if (!DiscoveredPrinters.Contains(discoveredPrinter))
                    DiscoveredPrinters.Add(discoveredPrinter);
                ScanProgress = $"Scan complete. Found printer at {discoveredPrinter.IpAddress}.";

                // Optionally ask if they want to print a test page now
                var shouldTest = await _dialogService.ShowConfirmationAsync(
                    $"Found printer at {discoveredPrinter.IpAddress}. Would you like to print a test page to confirm it works?",
                    "Printer Found",
                    "Print Test Page",
                    "Skip");

                if (shouldTest)
                {
                    // TestPrintAsync catches its own errors, so a failed test print never reaches
                    // the scan-error branch.
                    await TestPrintAsync(discoveredPrinter);
                }
            }
            else
            {
                ScanProgress = "Scan complete. No printers found on the network.";
                await _dialogService.ShowAlertAsync(
                    "No thermal printers were discovered on your network. Please ensure your printer is connected and powered on.",
                    "No Printers Found");
            }
        }
        catch (OperationCanceledException)
        {
            // No dialog is shown for a cancellation, only the status text.
            ScanProgress = "Scan cancelled by user";
        }
        catch (Exception ex)
        {
            // Any other exception in the try lands here, including one thrown by a dialog.
            ScanProgress = "Scan failed due to an error";
            await _dialogService.ShowAlertAsync(
                $"Failed to scan for printers: {ex.Message}",
                "Scan Error");
        }
        finally
        {
            // Runs on every exit path, so the button text and the token are reset after success,
            // cancel or error alike.
            IsScanning = false;
            ScanButtonText = "Start Scan";
            // Nulling after Dispose makes later calls from StopScan or OnPageDisappearing do
            // nothing.
            _scanCancellationTokenSource?.Dispose();
            _scanCancellationTokenSource = null;

            // Raised again because progress events changed the counts and IsScanning is now false,
            // and both feed ShowEmptyState.
            OnPropertyChanged(nameof(HasScanResults));
            OnPropertyChanged(nameof(HasDiscoveredPrinters));
            OnPropertyChanged(nameof(ShowEmptyState));
        }
    }

    [RelayCommand]
    private async Task TestPrintAsync(DiscoveredPrinter? printer)
    {
        if (printer == null) return;

        try
        {
            // Uses CancellationToken.None, so cancelling the scan does not interrupt a test print.
            var success = await _printerDiscoveryService.PrintTestPageAsync(
                printer,
                CancellationToken.None);

            // A false result and a thrown exception produce different alerts.
            if (success)
            {
                await _dialogService.ShowAlertAsync(
                    $"Test page sent to printer at {printer.IpAddress}. Check the printer for output.",
                    "Test Print Sent");
            }
            else
            {
                await _dialogService.ShowAlertAsync(
                    $"Failed to send test page to printer at {printer.IpAddress}. Please check the printer connection.",
                    "Test Print Failed");
            }
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync(
                $"Error printing test page: {ex.Message}",
                "Error");
        }
    }

    [RelayCommand]
    private async Task SelectPrinterAsync(DiscoveredPrinter? printer)
    {
        if (printer == null) return;

        // The selection is set before the question, so it stays even when the user answers No.
        SelectedPrinter = printer;
        OnPropertyChanged(nameof(HasSelectedPrinter));
        OnPropertyChanged(nameof(SelectedPrinterInfo));

        // Ask user if they want to set this as the default printer
        var setAsDefault = await _dialogService.ShowConfirmationAsync(
            $"Would you like to set {printer.IpAddress} as your receipt printer?",
            "Set as Receipt Printer",
            "Yes",
            "No");

        if (setAsDefault)
        {
            try
            {
                // The address and port printing reads are stored, together with the network-printer
                // flag and the local timestamp.
                await SaveSelectedPrinterToSettingsAsync(printer);
                // The alert appears only after the save completes; a failed save goes to the catch
                // instead.
                await _dialogService.ShowAlertAsync(
                    $"Receipt printer has been set to {printer.IpAddress}. Don't forget to save your settings!",
                    "Printer Saved");
            }
            catch (Exception ex)
            {
                await _dialogService.ShowAlertAsync(
                    $"Failed to save printer settings: {ex.Message}",
                    "Error");
            }
        }
    }

    /// <summary>
    /// Only signals the token and returns a completed task. If the service reacts by throwing
    /// OperationCanceledException, ScanAsync's catch replaces this text.
    /// </summary>
    private async Task CancelScanAsync()
    {
        _scanCancellationTokenSource?.Cancel();
        ScanProgress = "Cancelling scan...";
    }

    private async Task PrintTestPagesToAllAsync()
    {
        try
        {
            ScanProgress = "Printing test pages to all discovered printers...";
            
            // Copies the collection, so the printers sent to and the count reported are fixed for
            // this run.
            var printers = DiscoveredPrinters.ToList();
            var successCount = await _printerDiscoveryService.PrintTestPagesToAllPrintersAsync(
                printers,
                CancellationToken.None);

            // For example, 2 successes out of 3 printers gives "Test pages sent to 2/3 printers".
            ScanProgress = $"Test pages sent to {successCount}/{printers.Count} printers";

            await _dialogService.ShowAlertAsync(
                $"Test pages sent to {successCount} out of {printers.Count} printers.\n\n" +
                "Check each printer to see which IP address is printed on each test page. " +
                "This will help you identify which printer is which.",
                "Test Print Complete");
        }
        catch (Exception ex)
        {
            await _dialogService.ShowAlertAsync(
                $"Error printing test pages: {ex.Message}",
                "Error");
        }
    }

    private async Task SaveSelectedPrinterToSettingsAsync(DiscoveredPrinter printer)
    {
        // The store's printer setting keeps its type and language; the address and port are the ones printing reads.
        var printerSetting = await _settingService.GetPrinterSettingsAsync();
        printerSetting.IpAddress = printer.IpAddress;
        printerSetting.Port = printer.Port;
        printerSetting.UseNetworkPrinter = true;
        printerSetting.LastUpdated = DateTime.Now;

        // Writes back the whole loaded object, so the fields not set above keep their stored
        // values.
        await _settingService.SavePrinterSettingAsync(printerSetting);
    }

    /// <summary>
    /// BeginInvokeOnMainThread posts the update and returns without waiting, so the raising code is
    /// not held up by UI work.
    /// </summary>
    private void OnScanProgressChanged(object? sender, ScanProgressEventArgs e)
    {
        // Update on main thread
        MainThread.BeginInvokeOnMainThread(() =>
        {
            ScanProgress = $"Scanning... {e.ScannedIPs}/{e.TotalIPs} ({e.FoundPrinters} found) - {e.CurrentIP}";
            // A reported 50 becomes 0.5.
            ProgressPercentage = e.ProgressPercentage / 100.0;
            ScannedIPs = e.ScannedIPs;
            FoundPrinters = e.FoundPrinters;
            TotalIPs = e.TotalIPs;
            NetworkInfo = e.CurrentIP;
            
            OnPropertyChanged(nameof(HasScanResults));
            OnPropertyChanged(nameof(HasNetworkInfo));
        });
    }

    /// <summary>
    /// The event carries a response task that this handler completes with a pair. The first item is
    /// true only when the user picks "Use This Printer".
    /// </summary>
    private async void OnPrinterFound(object? sender, PrinterFoundEventArgs e)
    {
        // Update on main thread and wait for user response
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // Add to list
            DiscoveredPrinters.Add(e.Printer);
            OnPropertyChanged(nameof(HasDiscoveredPrinters));
            OnPropertyChanged(nameof(ShowEmptyState));

            // Ask user what to do
            var response = await _dialogService.ShowSelectOption(
                $"Printer Found: {e.Printer.IpAddress}",
                "What would you like to do?",
                "Continue Scanning",
                "Use This Printer",
                "Print Test Page");

            // Any response other than the two matched strings falls through to the last branch.
            if (response == "Use This Printer")
            {
                e.ResponseTask.SetResult((true, false));
            }
            else if (response == "Print Test Page")
            {
                // The response is set only after the test print and its alert finish, so the
                // response task stays pending during the test.
                await TestPrintAsync(e.Printer);
                e.ResponseTask.SetResult((false, false)); // Continue scanning after test
            }
            else
            {
                e.ResponseTask.SetResult((false, false)); // Continue scanning (default)
            }
        });
    }

    public void OnPageAppearing()
    {
        // Only fills in a placeholder, so text from an earlier refresh or scan is kept.
        if (string.IsNullOrEmpty(NetworkInfo))
        {
            NetworkInfo = "Network scanner ready";
        }
    }

    public void OnPageDisappearing()
    {
        if (IsScanning)
        {
            // Only cancels; ScanAsync's finally still does the reset once its awaited work ends.
            _scanCancellationTokenSource?.Cancel();
        }
    }

    /// <summary>
    /// The invoke is not awaited, so the handler returns at once and the answer arrives later
    /// through e.ResponseTask. For example, index 2 of 3 shows "Subnet 2 of 3".
    /// </summary>
    private void OnSubnetScanRequest(object? sender, SubnetScanRequestEventArgs e)
    {
        // Show dialog on main thread and get user's response
        MainThread.InvokeOnMainThreadAsync(async () =>
        {
            var result = await _dialogService.ShowConfirmationAsync(
                $"Scan subnet {e.SubnetRange}.x for printers?\n\nSubnet {e.SubnetIndex} of {e.TotalSubnets}",
                "Subnet Scan Request",
                "Yes, Scan",
                "Skip");

            e.ResponseTask.SetResult(result);
        });
    }

    protected override void OnDisposing()
    {
        // Cancels before disposing, so a running scan sees the cancellation. Unsubscribing then
        // stops the service from calling into this instance.
        _scanCancellationTokenSource?.Cancel();
        _scanCancellationTokenSource?.Dispose();

        if (_printerDiscoveryService != null)
        {
            _printerDiscoveryService.ScanProgress -= OnScanProgressChanged;
            _printerDiscoveryService.PrinterFound -= OnPrinterFound;
            _printerDiscoveryService.SubnetScanRequest -= OnSubnetScanRequest;
        }
        
        ClearCollection(DiscoveredPrinters);
        base.OnDisposing();
    }
}
