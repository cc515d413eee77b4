/*
 * Implements the printer connection for Bluetooth LE as one that never reports being connected.
 * ConnectAsync checks for disposal, yields once and then throws PlatformNotSupportedException, and
 * TestConnectionAsync catches that and reports false. GetStreamAsync still returns a write-only
 * stream that collects the written bytes in memory. Dispose releases the semaphore once and sets
 * the flag that makes later ConnectAsync calls throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Prinozo.Integration.Printer;

/// <summary>
/// Connection type for Bluetooth LE printers
/// </summary>
public class BlePrinterConnection : IPrinterConnection
{
    private readonly string _deviceId;
    private bool _disposed;

    public ConnectionType ConnectionType => ConnectionType.BluetoothLE;
    public string DeviceIdentifier => _deviceId;
    /// <summary>
    /// IsConnected is constant false, so every TestConnectionAsync call goes on to ConnectAsync.
    /// </summary>
    public bool IsConnected => false; // BLE not supported in this implementation

    public BlePrinterConnection(string deviceId)
    {
        _deviceId = deviceId ?? throw new ArgumentNullException(nameof(deviceId));
    }

    /// <summary>
    /// The disposal check runs first, so a disposed instance fails with ObjectDisposedException
    /// rather than PlatformNotSupportedException; timeoutMs has no effect on either outcome.
    /// </summary>
    public async Task<bool> ConnectAsync(int timeoutMs = 5000)
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(BlePrinterConnection));
        }

        await Task.Delay(1);

        throw new PlatformNotSupportedException("Bluetooth LE printer connections are only supported on Windows");
    }

    public Task DisconnectAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// No connection or disposal check happens here, and each call builds a new stream with its own
    /// empty buffer, which the caller owns and disposes.
    /// </summary>
    public Task<Stream> GetStreamAsync()
    {
        // For BLE, return a write-only stream that accumulates data
        return Task.FromResult<Stream>(new BleWriteStream(this));
    }

    /// <summary>
    /// ConnectAsync throws on each path, so the catch turns that into false.
    /// </summary>
    public async Task<bool> TestConnectionAsync()
    {
        try
        {
            if (!IsConnected)
            {
                await ConnectAsync();
            }
            return false; // BLE not supported in this implementation
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Custom write stream for BLE that buffers data
    /// </summary>
    private class BleWriteStream : Stream
    {
        private readonly BlePrinterConnection _connection;
        /// <summary>
        /// Holds every byte written through Write or WriteAsync, in order, until the stream is
        /// disposed.
        /// </summary>
        private readonly MemoryStream _buffer;

        public BleWriteStream(BlePrinterConnection connection)
        {
            _connection = connection;
            _buffer = new MemoryStream();
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        /// <summary>
        /// Length and Position come straight from the buffer, so after writing 10 bytes both read
        /// 10.
        /// </summary>
        public override long Length => _buffer.Length;
        public override long Position { get => _buffer.Position; set => _buffer.Position = value; }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _buffer.Write(buffer, offset, count);
        }

        public override async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            await _buffer.WriteAsync(buffer, offset, count, cancellationToken);
        }

        /// <summary>
        /// Completes at once; flushing leaves the buffered bytes in place.
        /// </summary>
        public override async Task FlushAsync(CancellationToken cancellationToken)
        {
            await Task.CompletedTask;
        }

        public override void Flush()
        {
            // Waiting on an already completed task returns immediately, so Flush never blocks.
            FlushAsync(CancellationToken.None).Wait();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("Read operations are not supported on BLE write stream");
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("Seek operations are not supported on BLE write stream");
        }

        /// <summary>
        /// Shortens the buffer, or pads it with zero bytes, to the given length.
        /// </summary>
        public override void SetLength(long value)
        {
            _buffer.SetLength(value);
        }

        /// <summary>
        /// The buffer is disposed only on an explicit Dispose, not during finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _buffer.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    private readonly Queue<byte[]> _writeQueue = new();
    /// <summary>
    /// Created with one free slot and a maximum of one; it is disposed in Dispose(true).
    /// </summary>
    private readonly SemaphoreSlim _writeSemaphore = new(1, 1);

    /// <summary>
    /// The _disposed guard makes repeated calls no-ops, so the semaphore is disposed at most once.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                _writeSemaphore.Dispose();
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
