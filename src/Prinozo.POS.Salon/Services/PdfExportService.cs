using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Prinozo.POS.Salon.Models;
using Font = iTextSharp.text.Font;
using BaseColor = iTextSharp.text.BaseColor;
using Element = iTextSharp.text.Element;

namespace Prinozo.POS.Salon.Services
{
    /// <summary>
    /// Builds the AI dashboard and sales analytics reports as A4 PDFs in memory, then writes them
    /// to the first usable Android downloads location; callers get back only the bare file name,
    /// never the full path.
    /// </summary>
    public class PdfExportService : IPdfExportService
    {
        private readonly IDialogService _dialogService;

        public PdfExportService(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        public async Task<string> ExportAIDashboardToPdfAsync(AIAnalyticsDashboardState dashboardState)
        {
            try
            {
                // The name has one-second resolution, so two exports of the same kind within the
                // same second get the same name and the later file replaces the earlier one, e.g.
                // "AI_Analytics_Dashboard_20240131_142305.pdf".
                string fileName = $"AI_Analytics_Dashboard_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
                
                // Generate PDF content
                var pdfData = GenerateAIDashboardPdf(dashboardState);
                
                // Save to Downloads folder
                var isSaved = await SavePdfToDownloadsAsync(pdfData, fileName);
                
                if (isSaved)
                {
                    return fileName;
                }
                else
                {
                    throw new Exception("Failed to save PDF file");
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the save failure thrown just above, is rewrapped once
                // more, so the message reads "Failed to export AI dashboard: Failed to save PDF
                // file" with the original kept as the inner exception.
                throw new Exception($"Failed to export AI dashboard: {ex.Message}", ex);
            }
        }

        public async Task<string> ExportSalesAnalyticsToPdfAsync(SalesAnalyticsReport report)
        {
            try
            {
                string fileName = $"Sales_Analytics_Report_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
                
                // Generate PDF content
                var pdfData = GenerateSalesAnalyticsPdf(report);
                
                // Save to Downloads folder
                var isSaved = await SavePdfToDownloadsAsync(pdfData, fileName);
                
                if (isSaved)
                {
                    return fileName;
                }
                else
                {
                    throw new Exception("Failed to save PDF file");
                }
            }
            catch (Exception ex)
            {
                // Same wrapping as the dashboard export: the save failure surfaces as "Failed to
                // export sales analytics: Failed to save PDF file".
                throw new Exception($"Failed to export sales analytics: {ex.Message}", ex);
            }
        }

        public async Task<string> ExportCustomerListToPdfAsync(IEnumerable<CustomerReportDto> customers)
        {
            string fileName = $"Customer_List_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
            if (!await SavePdfToDownloadsAsync(GenerateCustomerListPdf(customers.ToList()), fileName))
                throw new Exception("Failed to export customer list: Failed to save PDF file");
            return fileName;
        }

        private byte[] GenerateCustomerListPdf(List<CustomerReportDto> customers)
        {
            using (var stream = new MemoryStream())
            {
                var document = new Document(PageSize.A4, 50, 50, 50, 50);
                PdfWriter.GetInstance(document, stream);
                document.Open();

                var titleFont = FontFactory.GetFont("Helvetica-Bold", 18, new BaseColor(0, 0, 255));
                var normalFont = FontFactory.GetFont("Helvetica", 10, BaseColor.Black);
                var boldFont = FontFactory.GetFont("Helvetica-Bold", 10, BaseColor.Black);

                var title = new Paragraph("Customer List", titleFont);
                title.Alignment = Element.ALIGN_CENTER;
                title.SpacingAfter = 20;
                document.Add(title);
                document.Add(new Paragraph($"Generated: {DateTime.Now:yyyy-MM-dd HH:mm:ss}   Customers: {customers.Count}", normalFont));
                document.Add(new Paragraph(" ", normalFont));

                var table = new PdfPTable(6) { WidthPercentage = 100 };
                foreach (var header in new[] { "Name", "Phone", "Birthday", "Last Visit", "Visits", "Points" })
                    table.AddCell(new Phrase(header, boldFont));
                foreach (var c in customers)
                    foreach (var cell in new[] { c.FullName, c.Phone, c.BirthInfo, c.LastVisit?.ToLocalTime().ToString("MM/dd/yyyy"), c.TotalVisits.ToString(), c.CurrentRewardPoints.ToString("0") })
                        table.AddCell(new Phrase(cell ?? string.Empty, normalFont));
                document.Add(table);

                document.Close();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Sections with no data are skipped entirely, except the Key Metrics header, which is
        /// written even when Metrics is null and then has nothing under it.
        /// </summary>
        private byte[] GenerateAIDashboardPdf(AIAnalyticsDashboardState dashboardState)
        {
            using (var stream = new MemoryStream())
            {
                var document = new Document(PageSize.A4, 50, 50, 50, 50);
                var writer = PdfWriter.GetInstance(document, stream);
                document.Open();

                // Title
                var titleFont = FontFactory.GetFont("Helvetica-Bold", 18, new BaseColor(0, 0, 255));
                var headerFont = FontFactory.GetFont("Helvetica-Bold", 14, new BaseColor(0, 0, 255));
                var normalFont = FontFactory.GetFont("Helvetica", 10, BaseColor.Black);
                var boldFont = FontFactory.GetFont("Helvetica-Bold", 10, BaseColor.Black);

                var title = new Paragraph("AI Analytics Dashboard Report", titleFont);
                title.Alignment = Element.ALIGN_CENTER;
                title.SpacingAfter = 20;
                document.Add(title);

                // Date and period
                document.Add(new Paragraph($"Generated: {DateTime.Now:yyyy-MM-dd HH:mm:ss}", normalFont));
                document.Add(new Paragraph($"Analysis Period: {dashboardState.AnalysisPeriod}", normalFont));
                document.Add(new Paragraph(" ", normalFont));

                // Key Metrics
                var metricsHeader = new Paragraph("Key Metrics", headerFont);
                metricsHeader.SpacingBefore = 10;
                metricsHeader.SpacingAfter = 10;
                document.Add(metricsHeader);

                if (dashboardState.Metrics != null)
                {
                    var metrics = dashboardState.Metrics;
                    document.Add(new Paragraph($"• Total Revenue: {metrics.TotalRevenue}", normalFont));
                    document.Add(new Paragraph($"• Growth Rate: {metrics.GrowthRate}", normalFont));
                    document.Add(new Paragraph($"• Customer Retention Rate: {metrics.CustomerRetentionRate}", normalFont));
                    document.Add(new Paragraph($"• AI Insights Count: {metrics.AIInsightCount}", normalFont));
                    document.Add(new Paragraph($"• VIP Customers: {metrics.VIPCustomers}", normalFont));
                    document.Add(new Paragraph($"• Regular Customers: {metrics.RegularCustomers}", normalFont));
                    document.Add(new Paragraph($"• New Customers: {metrics.NewCustomers}", normalFont));
                    document.Add(new Paragraph(" ", normalFont));
                }

                // AI Insights
                if (dashboardState.Insights?.Any() == true)
                {
                    var insightsHeader = new Paragraph("AI-Generated Insights", headerFont);
                    insightsHeader.SpacingBefore = 10;
                    insightsHeader.SpacingAfter = 10;
                    document.Add(insightsHeader);

                    // Only the first 10 insights are written, in the order given, so any ranking
                    // has to be done by the caller.
                    foreach (var insight in dashboardState.Insights.Take(10))
                    {
                        document.Add(new Paragraph($"• {insight.Title}", boldFont));
                        // Truncate long descriptions
                        var description = insight.Description;
                        // Caps each description at 120 characters: 117 kept plus "..." makes
                        // exactly 120. A null description would throw here and abort the whole
                        // export.
                        if (description.Length > 120)
                            description = description.Substring(0, 117) + "...";
                        document.Add(new Paragraph($"  {description}", normalFont));
                        document.Add(new Paragraph($"  Priority: {insight.Priority} | Impact: {insight.Impact}%", normalFont));
                        document.Add(new Paragraph(" ", normalFont));
                    }
                }

                // AI Recommendations
                if (dashboardState.Recommendations?.Any() == true)
                {
                    var recommendationsHeader = new Paragraph("AI Recommendations", headerFont);
                    recommendationsHeader.SpacingBefore = 10;
                    recommendationsHeader.SpacingAfter = 10;
                    document.Add(recommendationsHeader);

                    foreach (var recommendation in dashboardState.Recommendations.Take(10))
                    {
                        document.Add(new Paragraph($"• {recommendation.Title}", boldFont));
                        // Truncate long descriptions
                        var description = recommendation.Description;
                        if (description.Length > 120)
                            description = description.Substring(0, 117) + "...";
                        document.Add(new Paragraph($"  {description}", normalFont));
                        document.Add(new Paragraph($"  Expected Impact: {recommendation.EstimatedImpact}", normalFont));
                        document.Add(new Paragraph(" ", normalFont));
                    }
                }

                // Footer
                document.Add(new Paragraph(" ", normalFont));
                // This footer and the "Generated" line each read the clock separately, so a run
                // that crosses midnight can show two different dates.
                var footer = new Paragraph($"Generated by PRINOZO AI Analytics | {DateTime.Now:yyyy-MM-dd}", normalFont);
                footer.Alignment = Element.ALIGN_CENTER;
                document.Add(footer);

                // The document must be closed before reading the stream, because closing writes
                // the remaining PDF structure; reading earlier gives an incomplete file.
                document.Close();
                return stream.ToArray();
            }
        }

        private byte[] GenerateSalesAnalyticsPdf(SalesAnalyticsReport report)
        {
            using (var stream = new MemoryStream())
            {
                var document = new Document(PageSize.A4, 50, 50, 50, 50);
                var writer = PdfWriter.GetInstance(document, stream);
                document.Open();

                // Title
                var titleFont = FontFactory.GetFont("Helvetica-Bold", 18, new BaseColor(0, 0, 255));
                var headerFont = FontFactory.GetFont("Helvetica-Bold", 14, new BaseColor(0, 0, 255));
                var normalFont = FontFactory.GetFont("Helvetica", 10, BaseColor.Black);
                var boldFont = FontFactory.GetFont("Helvetica-Bold", 10, BaseColor.Black);

                var title = new Paragraph("Sales Analytics Report", titleFont);
                title.Alignment = Element.ALIGN_CENTER;
                title.SpacingAfter = 20;
                document.Add(title);

                // Date and period
                document.Add(new Paragraph($"Generated: {report.GeneratedDate:yyyy-MM-dd HH:mm:ss}", normalFont));
                document.Add(new Paragraph($"Report Period: {report.ReportPeriod}", normalFont));
                document.Add(new Paragraph(" ", normalFont));

                // Executive Summary
                if (!string.IsNullOrEmpty(report.ExecutiveSummary))
                {
                    var summaryHeader = new Paragraph("Executive Summary", headerFont);
                    summaryHeader.SpacingBefore = 10;
                    summaryHeader.SpacingAfter = 10;
                    document.Add(summaryHeader);
                    
                    var summaryText = report.ExecutiveSummary;
                    // Summaries longer than 500 characters are cut to 497 plus "...", for 500 in
                    // total.
                    if (summaryText.Length > 500)
                        summaryText = summaryText.Substring(0, 497) + "...";
                    document.Add(new Paragraph(summaryText, normalFont));
                    document.Add(new Paragraph(" ", normalFont));
                }

                // Revenue Trends
                if (report.RevenueTrends != null)
                {
                    var revenueHeader = new Paragraph("Revenue Analysis", headerFont);
                    revenueHeader.SpacingBefore = 10;
                    revenueHeader.SpacingAfter = 10;
                    document.Add(revenueHeader);
                    
                    // The dollar sign is a literal, while N2 follows the current culture's group
                    // and decimal separators, so the output can mix a dollar sign with local
                    // number formatting.
                    document.Add(new Paragraph($"• Current Month Revenue: ${report.RevenueTrends.CurrentMonthRevenue:N2}", normalFont));
                    // The section format shows a sign on non-zero values and a bare 0 for zero,
                    // e.g. 5.25 prints "+5.3%", -2 prints "-2.0%", 0 prints "0%".
                    document.Add(new Paragraph($"• Growth Percentage: {report.RevenueTrends.GrowthPercentage:+0.0;-0.0;0}%", normalFont));
                    document.Add(new Paragraph($"• Predicted Next Quarter: ${report.RevenueTrends.PredictedNextQuarterRevenue:N2}", normalFont));
                    
                    if (report.RevenueTrends.PeakSalesHours?.Any() == true)
                    {
                        document.Add(new Paragraph("Peak Revenue Hours:", boldFont));
                        foreach (var peak in report.RevenueTrends.PeakSalesHours.Take(5))
                        {
                            // Hour is printed as-is followed by ":00", so 9 prints "9:00" with no
                            // leading zero.
                            document.Add(new Paragraph($"  {peak.Hour}:00 - ${peak.Revenue:N0} ({peak.AppointmentCount} appointments)", normalFont));
                        }
                    }
                    document.Add(new Paragraph(" ", normalFont));
                }

                // Product Performance
                if (report.ProductPerformance?.ServicePerformance?.Any() == true)
                {
                    var servicesHeader = new Paragraph("Top Performing Services", headerFont);
                    servicesHeader.SpacingBefore = 10;
                    servicesHeader.SpacingAfter = 10;
                    document.Add(servicesHeader);
                    
                    foreach (var service in report.ProductPerformance.ServicePerformance.Take(10))
                    {
                        document.Add(new Paragraph($"• {service.ServiceName}: ${service.Revenue:N0} ({service.BookingCount} bookings)", normalFont));
                    }
                    document.Add(new Paragraph(" ", normalFont));
                }

                // Customer Analytics
                if (report.CustomerBehavior?.RetentionMetrics != null)
                {
                    var customerHeader = new Paragraph("Customer Analytics", headerFont);
                    customerHeader.SpacingBefore = 10;
                    customerHeader.SpacingAfter = 10;
                    document.Add(customerHeader);

                    var retentionMetrics = report.CustomerBehavior.RetentionMetrics;
                    // Printed with a percent sign, so RetentionRate is expected to already be on a
                    // 0 to 100 scale; 0.85 would show as "0.8%" or "0.9%" depending on rounding.
                    document.Add(new Paragraph($"• Customer Retention Rate: {retentionMetrics.RetentionRate:F1}%", normalFont));
                    document.Add(new Paragraph($"• Average Customer Lifetime Value: ${retentionMetrics.CustomerLifetimeValue:N0}", normalFont));
                    // A missing churn list is reported as 0 rather than omitting the line.
                    document.Add(new Paragraph($"• Churn Risk Customers: {report.CustomerBehavior.ChurnRiskCustomers?.Count ?? 0}", normalFont));
                    document.Add(new Paragraph(" ", normalFont));
                }

                // Recommendations
                if (report.ActionableRecommendations?.Any() == true)
                {
                    var recommendationsHeader = new Paragraph("Key Recommendations", headerFont);
                    recommendationsHeader.SpacingBefore = 10;
                    recommendationsHeader.SpacingAfter = 10;
                    document.Add(recommendationsHeader);
                    
                    foreach (var rec in report.ActionableRecommendations.Take(10))
                    {
                        var recText = rec;
                        // Same 120-character cap as the insight descriptions; a null entry in the
                        // list would throw.
                        if (recText.Length > 120)
                            recText = recText.Substring(0, 117) + "...";
                        document.Add(new Paragraph($"• {recText}", normalFont));
                    }
                    document.Add(new Paragraph(" ", normalFont));
                }

                // Footer
                var footer = new Paragraph($"Generated by PRINOZO Sales Analytics | {DateTime.Now:yyyy-MM-dd}", normalFont);
                footer.Alignment = Element.ALIGN_CENTER;
                document.Add(footer);

                document.Close();
                return stream.ToArray();
            }
        }

        // Helper method to wrap text
        private List<string> WrapText(string text, int maxLength)
        {
            var lines = new List<string>();
            var words = text.Split(' ');
            var currentLine = new StringBuilder();
            
            foreach (var word in words)
            {
                // The +1 reserves room for the joining space. It is also counted for the first
                // word, so a line that is empty so far accepts a word only up to maxLength - 1
                // characters before the word moves to the else branch, which still places it on
                // that line.
                if (currentLine.Length + word.Length + 1 <= maxLength)
                {
                    if (currentLine.Length > 0)
                        currentLine.Append(" ");
                    currentLine.Append(word);
                }
                else
                {
                    if (currentLine.Length > 0)
                    {
                        lines.Add(currentLine.ToString());
                        currentLine.Clear();
                    }
                    currentLine.Append(word);
                }
            }
            
            if (currentLine.Length > 0)
                lines.Add(currentLine.ToString());
                
            return lines;
        }

        /// <summary>
        /// Returns false instead of throwing when the folder lookup or the write fails, so the
        /// exception detail is lost here; the export methods turn false into a generic failure
        /// message. An existing file with the same name is overwritten.
        /// </summary>
        public async Task<bool> SavePdfToDownloadsAsync(byte[] pdfData, string fileName)
        {
            try
            {
                var downloadsPath = await GetDownloadsFolderPathAsync();
                var filePath = Path.Combine(downloadsPath, fileName);
                
                await File.WriteAllBytesAsync(filePath, pdfData);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<string> GetDownloadsFolderPathAsync()
        {
            return GetAndroidDownloadsPath();
        }

        /// <summary>
        /// Picks a folder in order: the public Downloads directory if it exists, then the app's
        /// external Downloads folder, then the app's private files folder. Any exception along the
        /// way also ends in the private files folder, so a path is always returned, though it may
        /// not be one the user can browse to.
        /// </summary>
        private string GetAndroidDownloadsPath()
        {
#if !ANDROID
            // Off Android the app's data folder stands in for Downloads.
            return FileSystem.Current.AppDataDirectory;
#else
            try
            {
                // Try to get the public Downloads directory
                var downloadsDir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
                
                if (downloadsDir?.Exists() == true)
                {
                    return downloadsDir.AbsolutePath;
                }
                
                // Fallback to app-specific external files directory
                var context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity ?? Android.App.Application.Context;
                var externalFilesDir = context.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads);
                
                if (externalFilesDir != null)
                {
                    return externalFilesDir.AbsolutePath;
                }
                
                // Final fallback to private app directory
                return context.FilesDir.AbsolutePath;
            }
            catch (Exception)
            {
                // Ultimate fallback
                var context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity ?? Android.App.Application.Context;
                return context.FilesDir.AbsolutePath;
            }
#endif
        }
    }
}
