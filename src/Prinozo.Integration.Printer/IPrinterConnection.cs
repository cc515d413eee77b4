using System.Threading.Tasks;

namespace Prinozo.Integration.Printer
{
    /// <summary>
    /// Implementations must be disposed; DisconnectAsync closes the link but disposal releases the
    /// underlying resource.
    /// </summary>
    public interface IPrinterConnection : IDisposable
    {
        /// <summary>
        /// The type of connection (Network, USB, Bluetooth)
        /// </summary>
        ConnectionType ConnectionType { get; }

        /// <summary>
        /// The identifier for the connection (IP:Port for Network, COM port for USB, MAC for Bluetooth)
        /// </summary>
        string DeviceIdentifier { get; }

        /// <summary>
        /// Whether the connection is currently active
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Establishes connection to the printer
        /// </summary>
        /// <param name="timeoutMs">Connection timeout in milliseconds</param>
        /// <returns>True if connection successful</returns>
        Task<bool> ConnectAsync(int timeoutMs = 5000);

        /// <summary>
        /// Closes the connection to the printer
        /// </summary>
        Task DisconnectAsync();

        /// <summary>
        /// Gets the communication stream for sending data to printer
        /// </summary>
        /// <returns>Stream for printer communication</returns>
        Task<Stream> GetStreamAsync();

        /// <summary>
        /// Tests if the connection is working properly
        /// </summary>
        /// <returns>True if test successful</returns>
        Task<bool> TestConnectionAsync();
    }
}
