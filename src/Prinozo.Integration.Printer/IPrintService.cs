using System.Threading.Tasks;

namespace Prinozo.Integration.Printer
{
    /// <summary>
    /// Result codes are returned as ints rather than exceptions; callers must check them.
    /// </summary>
    public interface IPrintService : IDisposable
    {
        /// <summary>
        /// Initializes the device
        /// </summary>
        /// <param name="language">Language configuration for printer settings</param>
        void Initialize(string language = "", PrinterType printerType = PrinterType.Epson);

        /// <summary>
        /// Name is spelled as declared; implementations and callers must match it exactly.
        /// </summary>
        bool IsInitialzed { get; }

        /// <summary>
        /// Opens the cash drawer
        /// </summary>
        /// <param name="IpAddress">Device IP</param>
        /// <returns>Task</returns>
        Task<int> OpenCashDrawerAsync(string IpAddress, int port = 9100, int timeoutMs = 5000);

        /// <summary>
        /// Prints the given lines
        /// </summary>
        /// <param name="printLines">Print data</param>
        /// <param name="IpAddress">Device IP</param>
        /// <returns>Task</returns>
        Task<int> PrintAsync(PrintData printLines, string IpAddress, int port = 9100, int timeoutMs = 5000);

        /// <summary>
        /// Prints using a connection interface (supports Network, USB, and Bluetooth)
        /// </summary>
        /// <param name="printData">Print data</param>
        /// <param name="connection">Printer connection</param>
        /// <param name="timeoutMs">Timeout in milliseconds</param>
        /// <returns>Task with result code</returns>
        Task<int> PrintAsync(PrintData printData, IPrinterConnection connection, int timeoutMs = 5000);

        /// <summary>
        /// Prints using a connection configuration
        /// </summary>
        /// <param name="printData">Print data</param>
        /// <param name="config">Printer connection configuration</param>
        /// <param name="timeoutMs">Timeout in milliseconds</param>
        /// <returns>Task with result code</returns>
        Task<int> PrintAsync(PrintData printData, PrinterConnectionConfig config, int timeoutMs = 5000);

        /// <summary>
        /// Opens cash drawer using a connection interface
        /// </summary>
        /// <param name="connection">Printer connection</param>
        /// <param name="timeoutMs">Timeout in milliseconds</param>
        /// <returns>Task with result code</returns>
        Task<int> OpenCashDrawerAsync(IPrinterConnection connection, int timeoutMs = 5000);

        /// <summary>
        /// Opens cash drawer using a connection configuration
        /// </summary>
        /// <param name="config">Printer connection configuration</param>
        /// <param name="timeoutMs">Timeout in milliseconds</param>
        /// <returns>Task with result code</returns>
        Task<int> OpenCashDrawerAsync(PrinterConnectionConfig config, int timeoutMs = 5000);
    }
}
