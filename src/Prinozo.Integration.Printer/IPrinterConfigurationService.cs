using System.Threading.Tasks;

namespace Prinozo.Integration.Printer
{
    /// <summary>
    /// Stores printer setups keyed by integer ID, with one of them marked as the default.
    /// </summary>
    public interface IPrinterConfigurationService
    {
        Task<IEnumerable<PrinterConfig>> GetPrintersAsync();
        Task<PrinterConfig> SavePrinterConfigAsync(PrinterConfig config);

        /// <summary>
        /// Delete the configured device along with the assignments associated with it and marks them as removed.
        /// This method would also make sure there is no transaction pending to be printed for the device, before it deletes it.
        /// </summary>
        Task<bool> DeletePrinterConfigAsync(int printerId);
        /// <summary>
        /// Tests a stored setup by ID rather than a raw connection config.
        /// </summary>
        Task<bool> TestPrinterConfigAsync(int printerId);
        /// <summary>
        /// Callers should be ready for no default having been set.
        /// </summary>
        Task<PrinterConfig> GetDefaultPrinterAsync();
        Task<PrinterConfig> GetPrinterConfigAsync(int printerId);

        /// <summary>
        /// Set the device as default for the organization setting
        /// </summary>
        Task<bool> SetDefaultPrinterAsync(int printerId);
    }

}
