using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Both export methods return a string, which is the path of the written file.
/// SavePdfToDownloadsAsync reports its success only as a bool.
/// </summary>
public interface IPdfExportService
{
    /// <summary>
    /// Export AI Analytics Dashboard to PDF format
    /// </summary>
    /// <param name="dashboardState">Dashboard state data</param>
    /// <returns>Success status and file path</returns>
    Task<string> ExportAIDashboardToPdfAsync(AIAnalyticsDashboardState dashboardState);

    /// <summary>
    /// Export Sales Analytics data to PDF
    /// </summary>
    /// <param name="report">Sales analytics report</param>
    /// <returns>Success status and file path</returns>
    Task<string> ExportSalesAnalyticsToPdfAsync(SalesAnalyticsReport report);

    /// <summary>Writes the customers as a table; returns the file name.</summary>
    Task<string> ExportCustomerListToPdfAsync(IEnumerable<CustomerReportDto> customers);

    /// <summary>
    /// Save PDF bytes to device downloads folder
    /// </summary>
    /// <param name="pdfData">PDF data as byte array</param>
    /// <param name="fileName">Desired filename</param>
    /// <returns>Success status</returns>
    Task<bool> SavePdfToDownloadsAsync(byte[] pdfData, string fileName);

    /// <summary>
    /// Get the downloads folder path
    /// </summary>
    /// <returns>Downloads folder path</returns>
    Task<string> GetDownloadsFolderPathAsync();
}
