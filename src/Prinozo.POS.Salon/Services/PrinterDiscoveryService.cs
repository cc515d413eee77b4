/*
 * Probes a list of hosts for an open raw-print port and turns each responding host into a
 * DiscoveredPrinter, raising progress events as it goes. Host groups come from NetworkScanner and
 * are scanned one after another. Interactive discovery pauses on each group and on each printer
 * found, waiting for a subscriber to complete the event's ResponseTask before it continues. Test
 * pages are written straight to each printer's socket.
 */
using System.Net.Sockets;
using System.Text;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Finds network receipt printers (raw port, Preferences["PrinterScanPort"], 9100 by default) on the
/// hosts Preferences["PrinterScanHosts"] lists, else on this device's networks, and prints test pages.
/// </summary>
public class PrinterDiscoveryService : IPrinterDiscoveryService
{
    private readonly IPreferences _preferences;

    public event EventHandler<ScanProgressEventArgs>? ScanProgress;
    public event EventHandler<PrinterFoundEventArgs>? PrinterFound;
    public event EventHandler<SubnetScanRequestEventArgs>? SubnetScanRequest;

    public PrinterDiscoveryService(IPreferences preferences)
    {
        _preferences = preferences;
    }

    /// <summary>
    /// Read from preferences on every access rather than cached, so a changed port applies from the
    /// next scan.
    /// </summary>
    private int Port => _preferences.Get("PrinterScanPort", 9100);

    private async Task<List<DiscoveredPrinter>> ScanHostsAsync(IReadOnlyList<string> hosts, CancellationToken cancellationToken)
    {
        // The progress callback captures this variable while it is still 0, so every in-progress
        // event reports FoundPrinters 0; only the final event carries the real count.
        var found = 0;
        var open = await NetworkScanner.ScanAsync(hosts, Port, (scanned, total, host) =>
            ScanProgress?.Invoke(this, new ScanProgressEventArgs
            {
                ScannedIPs = scanned, TotalIPs = total, FoundPrinters = found, CurrentIP = host,
                ProgressPercentage = total == 0 ? 100 : scanned * 100.0 / total
            }), cancellationToken);
        found = open.Count;
        // This closing event always reports 100 percent, even when the host list was empty.
        ScanProgress?.Invoke(this, new ScanProgressEventArgs { ScannedIPs = hosts.Count, TotalIPs = hosts.Count, FoundPrinters = found, CurrentIP = string.Empty, ProgressPercentage = 100 });
        return open.Select(ip => new DiscoveredPrinter { IpAddress = ip, Port = Port, DisplayName = $"Printer {ip}:{Port}" }).ToList();
    }

    public async Task<List<DiscoveredPrinter>> DiscoverPrintersAsync(CancellationToken cancellationToken = default)
    {
        var printers = new List<DiscoveredPrinter>();
        foreach (var group in NetworkScanner.HostGroups(_preferences, "PrinterScanHosts"))
            printers.AddRange(await ScanHostsAsync(group.Hosts, cancellationToken));
        return printers;
    }

    /// <summary>
    /// Asks before each subnet, then offers each printer found; returns the one the user takes, or
    /// null when none is taken.
    /// </summary>
    public async Task<DiscoveredPrinter?> DiscoverPrintersInteractiveAsync(CancellationToken cancellationToken = default)
    {
        var groups = NetworkScanner.HostGroups(_preferences, "PrinterScanHosts");
        for (var i = 0; i < groups.Count; i++)
        {
            var ask = new SubnetScanRequestEventArgs { SubnetRange = groups[i].Range, SubnetIndex = i + 1, TotalSubnets = groups.Count, ResponseTask = new() };
            SubnetScanRequest?.Invoke(this, ask);
            // A false reply skips this group. With no subscriber, every group is scanned without
            // asking. WaitAsync throws if the token is cancelled while waiting for a reply.
            if (SubnetScanRequest != null && !await ask.ResponseTask.Task.WaitAsync(cancellationToken))
                continue;
            foreach (var printer in await ScanHostsAsync(groups[i].Hosts, cancellationToken))
            {
                var offer = new PrinterFoundEventArgs { Printer = printer, ResponseTask = new() };
                PrinterFound?.Invoke(this, offer);
                // With no subscriber, the first printer found is taken at once.
                if (PrinterFound == null)
                    return printer;
                // Taking a printer or asking to stop both end the search; otherwise the next
                // printer is offered.
                var (use, stop) = await offer.ResponseTask.Task.WaitAsync(cancellationToken);
                if (use)
                    return printer;
                if (stop)
                    return null;
            }
        }
        return null;
    }

    public async Task<int> PrintTestPagesToAllPrintersAsync(List<DiscoveredPrinter> printers, CancellationToken cancellationToken = default)
    {
        var printed = 0;
        // Printers are tried one at a time, and the result counts only the ones that accepted the
        // page.
        foreach (var printer in printers)
            if (await PrintTestPageAsync(printer, cancellationToken))
                printed++;
        return printed;
    }

    /// <summary>Sends a short ESC/POS test page (reset, text, feed, cut).</summary>
    public async Task<bool> PrintTestPageAsync(DiscoveredPrinter printer, CancellationToken cancellationToken = default)
    {
        try
        {
            using var client = new TcpClient();
            await client.ConnectAsync(printer.IpAddress, printer.Port, cancellationToken);
            var page = new List<byte> { 0x1B, 0x40 };
            page.AddRange(Encoding.ASCII.GetBytes($"TEST PAGE\n{printer.IpAddress}:{printer.Port}\n{DateTime.Now:g}\n\n\n\n"));
            page.AddRange(new byte[] { 0x1D, 0x56, 0x01 });
            // True means the bytes were written to the socket, not that paper came out.
            await client.GetStream().WriteAsync(page.ToArray(), cancellationToken);
            return true;
        }
        catch (Exception) when (!cancellationToken.IsCancellationRequested)
        {
            return false;
        }
    }
}
