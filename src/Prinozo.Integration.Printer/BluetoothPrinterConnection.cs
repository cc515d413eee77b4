/*
 * Implements the printer connection for Bluetooth serial-profile printers as one that cannot
 * connect: IsConnected is constant false, ConnectAsync and GetStreamAsync throw
 * PlatformNotSupportedException, and TestConnectionAsync catches the failure and reports false.
 * Dispose only sets a flag that makes later ConnectAsync calls throw ObjectDisposedException.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Prinozo.Integration.Printer;

/// <summary>
/// Connection type for Bluetooth (SPP - Serial Port Profile) printers
/// </summary>
public class BluetoothPrinterConnection : IPrinterConnection
{
    private readonly string _deviceAddress;
    private bool _disposed;

    public ConnectionType ConnectionType => ConnectionType.Bluetooth;
    public string DeviceIdentifier => _deviceAddress;
    public bool IsConnected => false; // Bluetooth SPP not supported in this implementation

    public BluetoothPrinterConnection(string deviceAddress)
    {
        _deviceAddress = deviceAddress ?? throw new ArgumentNullException(nameof(deviceAddress));
    }

    /// <summary>
    /// Disposal is checked before anything else, so a disposed instance throws
    /// ObjectDisposedException instead.
    /// </summary>
    public async Task<bool> ConnectAsync(int timeoutMs = 5000)
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(BluetoothPrinterConnection));
        }

        await Task.Delay(1);

        throw new PlatformNotSupportedException("Bluetooth printer connections are only supported on Windows");
    }

    public Task DisconnectAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// This method is not async, so the exception is thrown directly from the call rather than
    /// stored in a returned task.
    /// </summary>
    public Task<Stream> GetStreamAsync()
    {
        throw new PlatformNotSupportedException("Bluetooth printer connections are only supported on Windows");
    }

    public async Task<bool> TestConnectionAsync()
    {
        try
        {
            if (!IsConnected)
            {
                await ConnectAsync();
            }
            return false; // Bluetooth SPP not supported in this implementation
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Nothing is held to release, so disposing only marks the instance.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            _disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
