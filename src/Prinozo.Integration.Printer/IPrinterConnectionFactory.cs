/*
 * Declares creating a connection from a configuration and discovering printer configurations,
 * optionally restricted to one connection type.
 */
using System.Threading.Tasks;

namespace Prinozo.Integration.Printer
{
    public interface IPrinterConnectionFactory
    {
        IPrinterConnection CreateConnection(PrinterConnectionConfig config);
        Task<IEnumerable<PrinterConnectionConfig>> DiscoverPrintersAsync(ConnectionType? filterType = null);
    }
}
