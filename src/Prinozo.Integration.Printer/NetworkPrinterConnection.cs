/*
 * Talks to a networked printer over TCP, on port 9100 unless told otherwise, and exposes the
 * socket's NetworkStream. ConnectAsync discards any earlier client and stream before opening a new
 * one, so it also serves to reconnect. GetStreamAsync works only after a successful connect and
 * returns the same stream each time. TestConnectionAsync connects when needed and turns any
 * failure into false, while Dispose releases the stream and client.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Prinozo.Integration.Printer;

/// <summary>
/// Connection type for network-based thermal printers
/// </summary>
public class NetworkPrinterConnection : IPrinterConnection
{
    private readonly string _ipAddress;
    private readonly int _port;
    private TcpClient? _tcpClient;
    private NetworkStream? _networkStream;
    private bool _disposed;

    public ConnectionType ConnectionType => ConnectionType.Network;
    public string DeviceIdentifier => $"{_ipAddress}:{_port}";
    /// <summary>
    /// TcpClient.Connected reflects the socket as of its last operation, not a live probe of the
    /// printer.
    /// </summary>
    public bool IsConnected => _tcpClient?.Connected ?? false;

    public NetworkPrinterConnection(string ipAddress, int port = 9100)
    {
        _ipAddress = ipAddress ?? throw new ArgumentNullException(nameof(ipAddress));
        _port = port;
    }

    public async Task<bool> ConnectAsync(int timeoutMs = 5000)
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(NetworkPrinterConnection));
        }

        try
        {
            // The old stream and client are released before replacing them so that a reconnect
            // does not keep the previous socket open.
            _networkStream?.Dispose();
            _tcpClient?.Dispose();
            _tcpClient = new TcpClient();
            using var cts = new CancellationTokenSource(timeoutMs);
            // The token only ends the wait: with timeoutMs 5000, after five seconds WaitAsync
            // throws OperationCanceledException, which becomes a TimeoutException below.
            await _tcpClient.ConnectAsync(_ipAddress, _port).WaitAsync(cts.Token);

            _networkStream = _tcpClient.GetStream();
            return IsConnected;
        }
        catch (OperationCanceledException)
        {
            throw new TimeoutException($"Connection to printer on {_ipAddress}:{_port} timed out after {timeoutMs}ms");
        }
        catch (Exception ex)
        {
            // The TimeoutException thrown by the previous catch is not caught here, because
            // sibling catch clauses do not handle each other's throws.
            throw new Exception($"Error connecting to printer on {_ipAddress}:{_port}", ex);
        }
    }

    /// <summary>
    /// Fields stay set after closing, so IsConnected reads false and GetStreamAsync throws until
    /// ConnectAsync runs again.
    /// </summary>
    public Task DisconnectAsync()
    {
        _networkStream?.Close();
        _tcpClient?.Close();
        return Task.CompletedTask;
    }

    public Task<Stream> GetStreamAsync()
    {
        if (_networkStream == null || !IsConnected)
        {
            throw new InvalidOperationException("Not connected to printer");
        }

        // The stream remains owned by this connection, which disposes it on reconnect and on
        // Dispose.
        return Task.FromResult<Stream>(_networkStream);
    }

    public async Task<bool> TestConnectionAsync()
    {
        try
        {
            if (!IsConnected)
            {
                await ConnectAsync(5000);
            }

            // Throws if no stream exists, which the catch reports as false.
            await GetStreamAsync();
            return IsConnected;
        }
        catch
        {
            return false;
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                _networkStream?.Dispose();
                _tcpClient?.Dispose();
            }
            _disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
