/*
 * Wraps a serial port as a printer connection. ConnectAsync builds and opens the port at the given
 * baud rate with 8 data bits, no parity and one stop bit. GetStreamAsync hands out the port's
 * BaseStream only while the port is open. TestConnectionAsync connects if needed, then writes ESC
 * @ to check that the port accepts writes.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading.Tasks;

namespace Prinozo.Integration.Printer
{
    /// <summary>
    /// USB/Serial printer connection implementation
    /// </summary>
    public class UsbSerialPrinterConnection : IPrinterConnection
    {
        private readonly string _portName;
        private readonly int _baudRate;
        private SerialPort? _serialPort;
        private bool _disposed = false;

        public ConnectionType ConnectionType => ConnectionType.USB;
        public string DeviceIdentifier => _portName;
        public bool IsConnected => _serialPort?.IsOpen == true;

        public UsbSerialPrinterConnection(string portName, int baudRate = 9600)
        {
            _portName = portName ?? throw new ArgumentNullException(nameof(portName));
            _baudRate = baudRate;
        }

        public Task<bool> ConnectAsync(int timeoutMs = 5000)
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(UsbSerialPrinterConnection));

            try
            {
                // timeoutMs becomes the read and write timeouts of the port; Open itself returns
                // or throws synchronously, so the returned task is already complete.
                _serialPort = new SerialPort(_portName, _baudRate, Parity.None, 8, StopBits.One)
                {
                    ReadTimeout = timeoutMs,
                    WriteTimeout = timeoutMs,
                    Handshake = Handshake.None,
                    DtrEnable = true,
                    RtsEnable = true
                };

                _serialPort.Open();
                // A failed Open surfaces as a wrapped exception rather than as a false result.
                return Task.FromResult(IsConnected);
            }
            catch (Exception ex)
            {
                throw new Exception($"Error connecting to USB printer on {_portName}", ex);
            }
        }

        public Task DisconnectAsync()
        {
            try
            {
                // Close keeps _serialPort and leaves _disposed unset, so a later ConnectAsync can
                // open a new port.
                _serialPort?.Close();
            }
            catch
            {
                // Ignore errors during disconnection
            }

            return Task.CompletedTask;
        }

        public Task<Stream> GetStreamAsync()
        {
            // Callers must connect first; the returned stream belongs to the port and is usable
            // only until the port is closed or disposed.
            if (_serialPort == null || !IsConnected)
                throw new InvalidOperationException("Not connected to USB printer");

            return Task.FromResult<Stream>(_serialPort.BaseStream);
        }

        public async Task<bool> TestConnectionAsync()
        {
            try
            {
                if (!IsConnected)
                {
                    await ConnectAsync();
                }

                // Send a simple initialization command to test
                var stream = await GetStreamAsync();
                var testCommand = new byte[] { 0x1B, 0x40 }; // ESC @ (Initialize printer)

                await stream.WriteAsync(testCommand, 0, testCommand.Length);
                await stream.FlushAsync();

                // Any exception, including a failed connect, yields false instead of propagating.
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
                    // With disposing false, only the flag is set and the port is not touched.
                    _serialPort?.Dispose();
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
}
