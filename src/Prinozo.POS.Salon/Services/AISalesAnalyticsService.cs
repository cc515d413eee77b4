/*
 * Builds a salon sales analytics report for a date range from orders, daily revenue totals,
 * appointments and active products. The public entry point loads these sources one after another,
 * then runs the revenue, service and customer analyses concurrently over the same lists, and
 * finally derives key insights and recommendations from their results. Each analysis computes its
 * figures with LINQ and fixed thresholds, then sends a summary prompt to a chat completion
 * service, substituting canned text whenever that call throws. Any exception that reaches the
 * entry point becomes an unsuccessful report carrying the exception message instead of propagating
 * to the caller.
 */
using System.Text.Json;
using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Services;
using Microsoft.Extensions.Logging;


namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Holds only the injected services in readonly fields and keeps no per-report state, so the three
/// concurrent analyses share nothing but the input lists, which they only read.
/// </summary>
public class AISalesAnalyticsService
{
    private readonly IAppointmentService _appointmentService;
    private readonly IOrderService _orderService;
    private readonly IMonthlyCacheService _monthlyCacheService;
    private readonly IMenuService _menuService;
    private readonly IDeepSeekService _deepSeekService;

    public AISalesAnalyticsService(
        IAppointmentService appointmentService, 
        IOrderService orderService, 
        IMonthlyCacheService monthlyCacheService, 
        IMenuService menuService, 
        IDeepSeekService deepSeekService)
    {
        _appointmentService = appointmentService;
        _orderService = orderService;
        _monthlyCacheService = monthlyCacheService;
        _menuService = menuService;
        _deepSeekService = deepSeekService;
    }

    /// <summary>
    /// Returns a report in every case: IsSuccessful is true only when all loading, analysis and
    /// summary steps finish. The three analyses must complete before the executive summary runs,
    /// because the summary reads the RevenueTrends, ProductPerformance and CustomerBehavior
    /// results.
    /// </summary>
    public async Task<SalesAnalyticsReport> GenerateSalesAnalyticsAsync(DateTime startDate, DateTime endDate)
    {
        // ReportPeriod keeps only month and year, so two ranges inside the same months produce the
        // same label; GeneratedDate is local time.
        var report = new SalesAnalyticsReport
        {
            GeneratedDate = DateTime.Now,
            ReportPeriod = $"{startDate:MMM yyyy} - {endDate:MMM yyyy}"
        };

        try
        {
            // Get orders, appointments, products and daily revenue for the period
            var orders = await GetOrderDataAsync(startDate, endDate);
            // The loads run one after another. The order, appointment and daily revenue loaders
            // catch their own failures and return empty lists, but an exception from the product
            // load reaches the catch below.
            var appointments = await GetAppointmentDataAsync(startDate, endDate);
            var products = await _menuService.GetActiveProductsAsync();
            var dailyRevenueData = await GetDailyRevenueDataAsync(startDate, endDate);

            // Analyze trends using both data sources
            var revenueTask = AnalyzeRevenueTrendsAsync(orders, appointments, products, dailyRevenueData);
            var productTask = AnalyzeProductPerformanceAsync(orders, appointments, products);
            var customerTask = AnalyzeCustomerBehaviorAsync(orders, appointments);

            // The three analyses start before this await and can overlap at their chat completion
            // calls. If any of them throws, WhenAll rethrows, none of the three result properties
            // gets assigned, and the catch block marks the report unsuccessful.
            await Task.WhenAll(revenueTask, productTask, customerTask);

            // The tasks have already finished, so these awaits only unwrap results and do not run
            // the analyses again.
            report.RevenueTrends = await revenueTask;
            report.ProductPerformance = await productTask;
            report.CustomerBehavior = await customerTask;

            // Generate overall executive summary
            await GenerateExecutiveSummaryAsync(report);

            report.IsSuccessful = true;
            return report;
        }
        catch (Exception ex)
        {
            // Whatever was assigned before the failure stays on the report; only the success flag
            // and message are set here.
            report.IsSuccessful = false;
            report.ErrorMessage = ex.Message;
            return report;
        }
    }

    /// <summary>
    /// Combines monthly totals from the daily revenue rows with hourly peaks from paid orders and
    /// appointment start times. It then predicts the next quarter, asks the chat service for
    /// insights, and derives staffing advice from the top revenue hour.
    /// </summary>
    private async Task<RevenueTrendAnalysis> AnalyzeRevenueTrendsAsync(
        List<SaleOrderDto> orders, 
        List<AppointmentDto> appointments, 
        List<ProductDto> products,
        List<SaleAmountDailyDto> dailyRevenueData)
    {
        var analysis = new RevenueTrendAnalysis();

        // Monthly revenue trends - using available date range data
        var monthlyData = dailyRevenueData
            .GroupBy(d => new { d.Date.Year, d.Date.Month })
            .Select(g => new MonthlyRevenue
            {
                Month = new DateTime(g.Key.Year, g.Key.Month, 1),
                Revenue = g.Sum(d => d.GrandTotal),
                AppointmentCount = g.Sum(d => d.OrderCount),
                AverageTicket = g.Sum(d => d.OrderCount) > 0 ? g.Sum(d => d.GrandTotal) / g.Sum(d => d.OrderCount) : 0
            })
            .OrderBy(m => m.Month)
            .ToList();

        // Each group is one calendar month of daily rows. For example, two March rows with
        // GrandTotal 200 and 300 and OrderCount 2 and 3 give Revenue 500, AppointmentCount 5 and
        // AverageTicket 100. A month with no orders gets an AverageTicket of 0 rather than a
        // division by zero.
        analysis.MonthlyData = monthlyData;

        // Calculate growth - using available months data
        if (monthlyData.Count >= 1)
        {
            // The "current" month is simply the last month present in the range, which may be
            // partial if the range ends mid-month.
            analysis.CurrentMonthRevenue = monthlyData.Last().Revenue;
            
            // If we have at least 2 months, calculate growth
            if (monthlyData.Count >= 2)
            {
                analysis.PreviousMonthRevenue = monthlyData[monthlyData.Count - 2].Revenue;
                // For example, previous 1000 and current 1200 give (1200 - 1000) / 1000 * 100 =
                // 20. A previous month of 0 yields 0 growth instead of dividing by zero.
                analysis.GrowthPercentage = analysis.PreviousMonthRevenue > 0 
                    ? ((analysis.CurrentMonthRevenue - analysis.PreviousMonthRevenue) / analysis.PreviousMonthRevenue) * 100 
                    : 0;
            }
            else
            {
                // With a single month there is nothing to compare against, so both fields are
                // explicitly zeroed.
                analysis.PreviousMonthRevenue = 0;
                analysis.GrowthPercentage = 0;
            }
        }

        // Peak analysis based on orders (all paid orders, not just those with appointments)
        var paidOrders = orders.Where(o => o.Paid).ToList();
        
        
        // Peak hours based on orders
        analysis.PeakSalesHours = paidOrders
            .GroupBy(o => o.Time.Hour)
            .Select(g => new PeakHour
            {
                Hour = g.Key,
                Revenue = g.Sum(o => o.GrandTotal),
                AppointmentCount = g.Count(),
                Recommendation = GenerateHourlyRecommendation(g.Key, g.Count(), g.Sum(o => o.GrandTotal))
            })
            .OrderByDescending(p => p.Revenue)
            .Take(5)
            .ToList();
        

        // Peak hours based on appointments
        analysis.PeakAppointmentHours = appointments
            .Where(a => a.StartTime != null)
            .GroupBy(a => a.StartTime!.Value.Hour)
            .Select(g => new PeakHour
            {
                Hour = g.Key,
                Revenue = 0, // No revenue for appointments
                AppointmentCount = g.Count(),
                Recommendation = GenerateAppointmentHourlyRecommendation(g.Key, g.Count())
            })
            .OrderByDescending(p => p.AppointmentCount)
            .Take(5)
            .ToList();

        // Predictions using available data
        if (monthlyData.Count >= 3)
        {
            var recentMonths = monthlyData.TakeLast(3).ToList();
            // The first of the three months always contributes 0, and so does any month whose
            // predecessor had zero revenue. For 1000, 1100 and 1210, the ratios are 0, 0.1 and
            // 0.1, so the average is about 0.0667.
            var growthRate = recentMonths.Select((m, i) => i > 0 && recentMonths[i-1].Revenue != 0 ? (m.Revenue - recentMonths[i-1].Revenue) / recentMonths[i-1].Revenue : 0).Average();
            // Continuing the example, 1210 * 3 * 1.0667 gives roughly 3872. With fewer than three
            // months, the else branch drops the growth factor. With no months at all, the
            // prediction keeps its default.
            analysis.PredictedNextQuarterRevenue = monthlyData.Last().Revenue * 3 * (1 + growthRate);
        }
        else if (monthlyData.Count >= 1)
        {
            // If we only have 1-2 months, use current month × 3 as a simple prediction
            analysis.PredictedNextQuarterRevenue = monthlyData.Last().Revenue * 3;
        }

        // AI insights from analysis
        analysis.AIInsights = await GenerateRevenueInsightsAsync(analysis);
        // PeakSalesHours is already sorted by descending revenue, so the staffing advice is based
        // on the highest-revenue hour.
        analysis.StaffingRecommendations = GenerateStaffingRecommendations(analysis.PeakSalesHours);

        return analysis;
    }

    /// <summary>
    /// Aggregates paid order line items by product name into per-service revenue, quantity, market
    /// share and trend. It then estimates cost and duration from keywords in the name to rank
    /// profitability, and finishes with bundle suggestions and a chat-generated commentary.
    /// </summary>
    private async Task<ProductPerformanceAnalysis> AnalyzeProductPerformanceAsync(
        List<SaleOrderDto> orders, List<AppointmentDto> appointments, List<ProductDto> products)
    {
        var analysis = new ProductPerformanceAnalysis();

        // Analyze service performance based on orders (not appointments)
        
        var serviceMetrics = orders
            .Where(o => o.Paid && o.SaleOrderItems?.Any() == true)
            .SelectMany(o => o.SaleOrderItems.Select(item => new
            {
                Order = o,
                ServiceName = item.ProductName ?? "Unknown Service",
                Revenue = item.Subtotal + item.SaleTax + item.Tip - item.Discount,
                ItemCount = item.Quantity
            }))
            .GroupBy(x => x.ServiceName)
            .Select(g => new ServiceMetrics
            {
                ServiceName = g.Key,
                Revenue = g.Sum(x => x.Revenue),
                BookingCount = g.Sum(x => x.ItemCount),
                AveragePrice = g.Sum(x => x.ItemCount) > 0 ? g.Sum(x => x.Revenue) / g.Sum(x => x.ItemCount) : 0,
                MarketShare = 0, // Calculate separately
                Trend = DetermineServiceTrendFromOrders(g.Key, orders),
                Recommendation = GenerateServiceRecommendation(g.Key, g.Sum(x => x.Revenue), g.Sum(x => x.ItemCount))
            })
            .ToList();


        // Market share calculation
        var totalRevenue = serviceMetrics.Sum(s => s.Revenue);
        // Share is computed only after all services are summed, because it needs the grand total.
        // For example, 300 out of a total of 1200 gives 25.
        foreach (var service in serviceMetrics)
        {
            service.MarketShare = totalRevenue > 0 ? (service.Revenue / totalRevenue) * 100 : 0;
        }

        // DecliningServices and GrowingServices match the exact strings returned by
        // DetermineServiceTrendFromOrders, so those literals must stay in sync.
        analysis.ServicePerformance = serviceMetrics.OrderByDescending(s => s.Revenue).ToList();
        analysis.DecliningServices = serviceMetrics.Where(s => s.Trend == "Declining").OrderByDescending(s => s.Revenue).ToList();
        analysis.GrowingServices = serviceMetrics.Where(s => s.Trend == "Growing").OrderByDescending(s => s.Revenue).ToList();

        // Profitability analysis based on available services
        analysis.ProfitabilityRanking = serviceMetrics.Select(s => new ProfitabilityMetrics
        {
            ServiceName = s.ServiceName,
            Revenue = s.Revenue,
            Cost = EstimateServiceCost(s.ServiceName, s.Revenue),
            ProfitMargin = s.Revenue > 0 ? ((s.Revenue - EstimateServiceCost(s.ServiceName, s.Revenue)) / s.Revenue) * 100 : 0,
            AverageServiceTime = EstimateServiceDuration(s.ServiceName),
            RevenuePerHour = 0 // Will calculate after
        }).ToList();

        // Calculate revenue per hour
        foreach (var profit in analysis.ProfitabilityRanking)
        {
            // EstimateServiceDuration never returns less than one hour, so this guard only
            // protects against a change to that estimator.
            if (profit.AverageServiceTime.TotalHours > 0)
            {
                // Service names are unique because they come from the GroupBy key, so First always
                // finds exactly the matching metric.
                var bookings = serviceMetrics.First(s => s.ServiceName == profit.ServiceName).BookingCount;
                var totalHours = bookings * profit.AverageServiceTime.TotalHours;
                // For example, 600 revenue over 10 bookings at 1.5 hours each gives 15 hours and
                // 40 per hour.
                profit.RevenuePerHour = totalHours > 0 ? profit.Revenue / (decimal)totalHours : 0;
            }
        }

        // Cost is a fixed fraction of revenue per name category, so the margin depends only on
        // which keyword matched. A "hair" service always shows 60 percent, whatever its revenue.
        analysis.ProfitabilityRanking = analysis.ProfitabilityRanking.OrderByDescending(p => p.ProfitMargin).ToList();

        // Service bundling recommendations  
        analysis.RecommendedBundles = GenerateServiceBundles(serviceMetrics, products);

        // AI-powered product insights
        analysis.AIRecommendations = await GenerateProductInsightsAsync(analysis);

        return analysis;
    }

    /// <summary>
    /// Groups paid orders by customer name to build spending segments, churn candidates,
    /// per-service repeat rates, seasonal patterns and retention metrics. The two chat prompts at
    /// the end then read those results.
    /// </summary>
    private async Task<CustomerBehaviorAnalysis> AnalyzeCustomerBehaviorAsync(List<SaleOrderDto> orders, List<AppointmentDto> appointments)
    {
        var analysis = new CustomerBehaviorAnalysis();

        // Customer segmentation based on orders (not appointments)  
        var customerOrderData = orders
            .Where(o => o.Paid && !string.IsNullOrEmpty(o.CustomerName))
            .GroupBy(o => o.CustomerName)
            .Select(g => new { 
                CustomerName = g.Key, 
                TotalSpend = g.Sum(o => o.GrandTotal),
                VisitCount = g.Count(),
                LastVisit = g.Max(o => o.Time),
                PreferredServices = g.SelectMany(o => o.SaleOrderItems?.Select(item => item.ProductName ?? "Unknown") ?? new List<string>())
                    .GroupBy(s => s)
                    .OrderByDescending(sg => sg.Count())
                    .Take(3)
                    .Select(sg => sg.Key)
                    .ToList()
            })
            .ToList();

        // Thresholds are inclusive in the middle tier, so a spend of exactly 300 or exactly 1000
        // counts as Regular. DefaultIfEmpty supplies a single null element when a tier is empty,
        // so Average returns 0 instead of throwing on an empty sequence.
        analysis.CustomerSegments = new List<CustomerSegment>
        {
            new CustomerSegment 
            { 
                SegmentName = "VIP Customers", 
                CustomerCount = customerOrderData.Count(c => c.TotalSpend > 1000),
                AverageSpend = customerOrderData.Where(c => c.TotalSpend > 1000).DefaultIfEmpty().Average(c => c?.TotalSpend ?? 0),
                LifetimeValue = customerOrderData.Where(c => c.TotalSpend > 1000).DefaultIfEmpty().Average(c => c?.TotalSpend ?? 0),
                MarketingRecommendation = "Exclusive offers and priority booking"
            },
            new CustomerSegment 
            { 
                SegmentName = "Regular Customers", 
                CustomerCount = customerOrderData.Count(c => c.TotalSpend >= 300 && c.TotalSpend <= 1000),
                AverageSpend = customerOrderData.Where(c => c.TotalSpend >= 300 && c.TotalSpend <= 1000).DefaultIfEmpty().Average(c => c?.TotalSpend ?? 0),
                LifetimeValue = customerOrderData.Where(c => c.TotalSpend >= 300 && c.TotalSpend <= 1000).DefaultIfEmpty().Average(c => c?.TotalSpend ?? 0),
                MarketingRecommendation = "Loyalty programs and service bundles"
            },
            new CustomerSegment 
            { 
                SegmentName = "Occasional Customers", 
                CustomerCount = customerOrderData.Count(c => c.TotalSpend < 300),
                AverageSpend = customerOrderData.Where(c => c.TotalSpend < 300).DefaultIfEmpty().Average(c => c?.TotalSpend ?? 0),
                LifetimeValue = customerOrderData.Where(c => c.TotalSpend < 300).DefaultIfEmpty().Average(c => c?.TotalSpend ?? 0),
                MarketingRecommendation = "Introductory offers and engagement campaigns"
            }
        };

        // Churn risk analysis - based on order history
        analysis.ChurnRiskCustomers = customerOrderData
            .Where(c => c.LastVisit < DateTime.Now.AddDays(-60))
            .Select(c => new ChurnRiskCustomer
            {
                CustomerName = c.CustomerName,
                LastVisitDate = c.LastVisit,
                DaysSinceLastVisit = (DateTime.Now - c.LastVisit).Days,
                LifetimeValue = c.TotalSpend,
                ChurnRisk = DetermineChurnRisk(c.LastVisit, c.TotalSpend),
                Reasoning = $"No visit for {(DateTime.Now - c.LastVisit).Days} days, LTV: ${c.TotalSpend:F2}",
                RetentionActions = GenerateRetentionActions(c.TotalSpend, c.PreferredServices)
            })
            .OrderByDescending(c => c.LifetimeValue)
            .Take(20)
            .ToList();

        // Service preferences and repeat patterns - based on orders
        analysis.RepeatBookingServices = orders
            .Where(o => o.Paid && o.SaleOrderItems?.Any() == true)
            .SelectMany(o => o.SaleOrderItems.Select(item => new { ServiceName = item.ProductName ?? "Unknown", CustomerName = o.CustomerName }))
            .GroupBy(x => x.ServiceName)
            .Select(g => new ServicePopularity
            {
                ServiceName = g.Key,
                RepeatBookings = g.GroupBy(x => x.CustomerName).Count(cg => cg.Count() > 1),
                RepeatRate = g.Count() > 0 ? (decimal)g.GroupBy(x => x.CustomerName).Count(cg => cg.Count() > 1) / g.GroupBy(x => x.CustomerName).Count() * 100 : 0,
                PopularityTrend = DetermineServiceTrendFromOrders(g.Key, orders)
            })
            .OrderByDescending(s => s.RepeatRate)
            .ToList();

        // Seasonal patterns - using orders
        analysis.SeasonalPatterns = AnalyzeSeasonalPatternsFromOrders(orders);

        // Customer retention metrics
        analysis.RetentionMetrics = CalculateRetentionMetrics(customerOrderData);

        // AI insights for customer behavior
        analysis.BehaviorInsights = await GenerateCustomerInsightsAsync(analysis);
        // Both AI calls run after the churn list and RetentionMetrics are set because their
        // prompts read those values. Running them earlier would leave those figures out of the
        // prompts.
        analysis.RetentionStrategies = await GenerateRetentionStrategiesAsync(analysis);

        return analysis;
    }

    // Helper Methods
    private async Task<List<SaleAmountDailyDto>> GetDailyRevenueDataAsync(DateTime startDate, DateTime endDate)
    {
        // Loads the cached daily totals and uses the direct order-service report only when the
        // cache call throws. Any failure in that second call yields an empty list.
        try
        {
            // First try to get from rolling cache (optimal for 24-month analytics)
            var cacheData = await _monthlyCacheService.GetSalesDataForDateRangeAsync(startDate, endDate);
            
            // When the cache returns null or no rows, the result is an empty list without trying
            // the API, so monthly trends and predictions stay empty.
            if (cacheData != null && cacheData.Any())
            {
                return cacheData;
            }
            
            // No data available for the requested date range
            return new List<SaleAmountDailyDto>();
        }
        catch (Exception)
        {
            // Final fallback: try API directly
            try
            {
                // This line is reached only when the cache threw. A null response from the service
                // is normalised to an empty list.
                var apiData = await _orderService.GetSaleAmountReportPerDayAsync(startDate, endDate);
                return apiData ?? new List<SaleAmountDailyDto>();
            }
            catch (Exception)
            {
                return new List<SaleAmountDailyDto>();
            }
        }
    }

    /// <summary>
    /// Follows the same cache-first pattern as the daily revenue loader. An empty cache result is
    /// final, and the direct order query runs only after a cache exception.
    /// </summary>
    private async Task<List<SaleOrderDto>> GetOrderDataAsync(DateTime startDate, DateTime endDate)
    {
        try
        {
            // For 24-month analytics, always use Rolling Cache (optimal performance)
            var ordersFromCache = await _monthlyCacheService.GetOrdersForDateRangeAsync(startDate, endDate);
            
            if (ordersFromCache != null && ordersFromCache.Any())
            {
                // We have real data from Rolling Cache
                return ordersFromCache;
            }
            
            // No data available from Rolling Cache - return empty list
            return new List<SaleOrderDto>();
        }
        catch (Exception)
        {
            // If Rolling Cache fails completely, try one direct API call as fallback
            try
            {
                // A second failure is swallowed too, so callers always receive a non-null list.
                var apiOrders = await _orderService.GetOrdersByDateRangeAsync(startDate, endDate);
                return apiOrders ?? new List<SaleOrderDto>();
            }
            catch (Exception)
            {
                return new List<SaleOrderDto>();
            }
        }
    }


    /// <summary>
    /// Tries the range query first. If it throws, the method fetches day by day, and any day whose
    /// call fails is simply skipped, so the result may cover only part of the range.
    /// </summary>
    private async Task<List<AppointmentDto>> GetAppointmentDataAsync(DateTime startDate, DateTime endDate)
    {
        try
        {
            // Use GetAppointmentsByDateRangeAsync if available
            return await _appointmentService.GetAppointmentsByDateRangeAsync(startDate, endDate);
        }
        catch
        {
            // Fallback: Get appointments for each day in the range
            var appointments = new List<AppointmentDto>();
            var currentDate = startDate;
            
            // The loop is inclusive of endDate and steps from startDate's time of day. A range
            // covering the first to the third of a month makes three daily calls.
            while (currentDate <= endDate)
            {
                try
                {
                    var dayAppointments = await _appointmentService.GetAppointmentsByDateAsync(currentDate);
                    appointments.AddRange(dayAppointments);
                }
                catch
                {
                    // Skip days with errors
                }
                currentDate = currentDate.AddDays(1);
            }
            
            return appointments;
        }
    }
    /// <summary>
    /// A peak needs both revenue above 500 and more than five paid orders in that hour. For
    /// example, 600 across 6 orders is a peak, 600 across 4 orders is moderate, and 80 is low.
    /// </summary>
    private string GenerateHourlyRecommendation(int hour, int appointmentCount, decimal revenue)
    {
        if (revenue > 500 && appointmentCount > 5)
            return $"Peak revenue hour - Consider adding extra staff at {hour}:00";
        if (revenue < 100)
            return $"Low revenue hour - Consider promotions for {hour}:00 slots";
        return $"Moderate revenue activity at {hour}:00";
    }

    /// <summary>
    /// Here, 9 appointments in an hour counts as peak, 3 to 8 is moderate, and 0 to 2 is low.
    /// </summary>
    private string GenerateAppointmentHourlyRecommendation(int hour, int appointmentCount)
    {
        if (appointmentCount > 8)
            return $"Peak appointment hour - Ensure adequate staffing at {hour}:00";
        if (appointmentCount < 3)
            return $"Low appointment hour - Consider scheduling flexibility at {hour}:00";
        return $"Moderate appointment activity at {hour}:00";
    }

    /// <summary>
    /// Only the first entry is used, so the caller must pass hours sorted by descending revenue. An
    /// empty list yields no recommendations.
    /// </summary>
    private List<string> GenerateStaffingRecommendations(List<PeakHour> peakHours)
    {
        var recommendations = new List<string>();
        var topHour = peakHours.FirstOrDefault();
        
        if (topHour != null)
        {
            recommendations.Add($"Peak revenue at {topHour.Hour}:00 - ensure full staffing");
            recommendations.Add($"Consider extending hours around {topHour.Hour}:00 for maximum revenue");
        }

        return recommendations;
    }

    private string DetermineServiceTrend(string serviceName, List<AppointmentDto> appointments)
    {
        var cutoffDate = DateTime.Now.AddDays(-30); // Last 30 days trend analysis
        
        var recentCount = appointments
            .Where(a => a.Services.Any(s => s.Product.Name == serviceName))
            .Where(a => a.StartTime.HasValue && a.StartTime.Value >= cutoffDate)
            .Count();

        var olderCount = appointments
            .Where(a => a.Services.Any(s => s.Product.Name == serviceName))
            .Where(a => a.StartTime.HasValue && a.StartTime.Value < cutoffDate && a.StartTime.Value >= cutoffDate.AddDays(-30))
            .Count();

        if (recentCount > olderCount * 1.1) return "Growing";
        if (recentCount < olderCount * 0.9) return "Declining";
        return "Stable";
    }

    /// <summary>
    /// Compares the count of paid orders containing the service in the last 30 days with the count
    /// from the 30 days before that. For example, 12 against 10 is Growing because 12 exceeds 11,
    /// and 8 against 10 is Declining because 8 is below 9. Any recent order with no older ones
    /// counts as Growing, while zero in both windows is Stable.
    /// </summary>
    private string DetermineServiceTrendFromOrders(string serviceName, List<SaleOrderDto> orders)
    {
        var cutoffDate = DateTime.Now.AddDays(-30);
        
        var recentCount = orders
            .Where(o => o.Paid && o.Time >= cutoffDate)
            .Where(o => o.SaleOrderItems?.Any(s => s.ProductName == serviceName) == true)
            .Count();

        var olderCount = orders
            .Where(o => o.Paid && o.Time < cutoffDate && o.Time >= cutoffDate.AddDays(-30))
            .Where(o => o.SaleOrderItems?.Any(s => s.ProductName == serviceName) == true)
            .Count();

        // Both windows are measured from DateTime.Now, not from the report range, so a historical
        // range with no recent orders reports every service as Stable.
        if (recentCount > olderCount * 1.1) return "Growing";
        if (recentCount < olderCount * 0.9) return "Declining";
        return "Stable";
    }

    /// <summary>
    /// The checks run in order. For example, 1200 revenue from 4 bookings falls through the first
    /// rule and is labelled low demand.
    /// </summary>
    private string GenerateServiceRecommendation(string serviceName, decimal revenue, int bookingCount)
    {
        if (revenue > 1000 && bookingCount > 10) return "High performer - maintain quality and consider premium pricing";
        if (bookingCount < 5) return "Low demand - consider promotions or service improvements";
        return "Stable service - monitor for optimization opportunities";
    }

    /// <summary>
    /// The first matching keyword wins after lowercasing, so "Hair Facial" uses the hair ratio of
    /// 0.4. Unmatched names fall back to 0.35.
    /// </summary>
    private decimal EstimateServiceCost(string serviceName, decimal revenue)
    {
        // Rough estimation based on service type
        var costRatio = serviceName.ToLower() switch
        {
            var s when s.Contains("hair") => 0.4m,
            var s when s.Contains("nail") => 0.3m,
            var s when s.Contains("facial") => 0.5m,
            _ => 0.35m
        };

        return revenue * costRatio;
    }

    /// <summary>
    /// "haircut" is tested before "color", so "Haircut and Color" estimates 1 hour while "Hair
    /// Color" estimates 2.5. Unmatched names default to one hour.
    /// </summary>
    private TimeSpan EstimateServiceDuration(string serviceName)
    {
        // Estimate based on service type
        var duration = serviceName.ToLower() switch
        {
            var s when s.Contains("haircut") => TimeSpan.FromHours(1),
            var s when s.Contains("color") => TimeSpan.FromHours(2.5),
            var s when s.Contains("highlight") => TimeSpan.FromHours(3),
            var s when s.Contains("nail") => TimeSpan.FromHours(1.5),
            var s when s.Contains("facial") => TimeSpan.FromHours(1.5),
            _ => TimeSpan.FromHours(1)
        };

        return duration;
    }

    /// <summary>
    /// The name checks are case-sensitive, so only names containing lowercase "hair" and "color"
    /// trigger the bundle.
    /// </summary>
    private List<ServiceBundle> GenerateServiceBundles(List<ServiceMetrics> services, List<ProductDto> products)
    {
        var bundles = new List<ServiceBundle>();

        // Find complementary services
        if (services.Any(s => s.ServiceName.Contains("hair")) && services.Any(s => s.ServiceName.Contains("color")))
        {
            // Every bundle field is a fixed literal; none is derived from the service metrics.
            bundles.Add(new ServiceBundle
            {
                BundleName = "Complete Hair Makeover",
                Services = new List<string> { "Haircut", "Color Treatment" },
                BundlePrice = 180,
                IndividualPrice = 200,
                PotentialRevenue = 2000,
                Reasoning = "Popular combination with high customer satisfaction"
            });
        }

        return bundles;
    }

    /// <summary>
    /// The checks run in order. For example, 130 days is High, 100 days with a lifetime value of
    /// 400 is High, 100 days with 600 is Medium, and 70 days is Medium. Callers only pass customers
    /// already past 60 days, so Low is not reached from the churn list.
    /// </summary>
    private string DetermineChurnRisk(DateTime lastVisit, decimal lifetimeValue)
    {
        var daysSinceVisit = (DateTime.Now - lastVisit).Days;
        
        if (daysSinceVisit > 120) return "High";
        if (daysSinceVisit > 90 && lifetimeValue < 500) return "High";
        if (daysSinceVisit > 60) return "Medium";
        return "Low";
    }

    /// <summary>
    /// Only the lifetime value above 500 selects the action set; a value of exactly 500 receives
    /// the discount and email actions.
    /// </summary>
    private List<string> GenerateRetentionActions(decimal lifetimeValue, List<string> preferredServices)
    {
        var actions = new List<string>();
        
        if (lifetimeValue > 500)
        {
            actions.Add("Send VIP re-engagement offer");
            actions.Add("Personal call from salon manager");
        }
        else
        {
            actions.Add("Send discount coupon for preferred services");
            actions.Add("Email about new services or promotions");
        }

        return actions;
    }

    private List<SeasonalPattern> AnalyzeSeasonalPatterns(List<AppointmentDto> appointments)
    {
        var seasonalPatterns = new List<SeasonalPattern>();
        
        var appointmentsBySeason = appointments
            .Where(a => a.StartTime != null)
            .GroupBy(a => GetSeason(a.StartTime!.Value))
            .ToList();

        foreach (var seasonGroup in appointmentsBySeason)
        {
            seasonalPatterns.Add(new SeasonalPattern
            {
                Season = seasonGroup.Key,
                DemandMultiplier = (decimal)seasonGroup.Count() / ((decimal)appointments.Count / 4.0m),
                PopularServices = seasonGroup
                    .SelectMany(a => a.Services.Select(s => s.Product.Name))
                    .GroupBy(s => s)
                    .OrderByDescending(g => g.Count())
                    .Take(3)
                    .Select(g => g.Key ?? "Unknown")
                    .ToList(),
                InventoryRecommendation = $"Stock up for {seasonGroup.Key} demand",
                StaffingRecommendation = seasonGroup.Count() > appointments.Count / 4 ? "Increase staffing" : "Standard staffing"
            });
        }

        return seasonalPatterns;
    }

    /// <summary>
    /// Groups paid orders by meteorological season and compares each season's revenue with a
    /// quarter of total paid revenue. Seasons with no orders are simply absent from the result.
    /// </summary>
    private List<SeasonalPattern> AnalyzeSeasonalPatternsFromOrders(List<SaleOrderDto> orders)
    {
        var seasonalPatterns = new List<SeasonalPattern>();
        
        // Filter to only paid orders for accurate seasonal analysis
        var paidOrders = orders.Where(o => o.Paid).ToList();
        
        // Returning early here means an empty list when nothing is paid, instead of patterns built
        // from zero totals.
        if (!paidOrders.Any())
        {
            return seasonalPatterns; // Return empty if no paid orders
        }
        
        var ordersBySeason = paidOrders
            .GroupBy(o => GetSeason(o.Time))
            .ToList();

        foreach (var seasonGroup in ordersBySeason)
        {
            var seasonRevenue = seasonGroup.Sum(o => o.GrandTotal);
            // For example, a total of 4000 gives an average of 1000 per season, so a winter
            // revenue of 1500 yields a multiplier of 1.5 and the "Increase staffing" advice. The
            // average is over four seasons even when the data covers fewer.
            var avgSeasonalRevenue = paidOrders.Sum(o => o.GrandTotal) / 4; // Average across 4 seasons
            
            seasonalPatterns.Add(new SeasonalPattern
            {
                Season = seasonGroup.Key,
                DemandMultiplier = avgSeasonalRevenue > 0 ? (seasonRevenue / avgSeasonalRevenue) : 1.0m,
                PopularServices = seasonGroup
                    .SelectMany(o => o.SaleOrderItems?.Select(item => item.ProductName ?? "Unknown") ?? new List<string>())
                    .GroupBy(s => s)
                    .OrderByDescending(g => g.Count())
                    .Take(3)
                    .Select(g => g.Key)
                    .ToList(),
                InventoryRecommendation = $"Stock up for {seasonGroup.Key} demand (${seasonRevenue:F0} revenue)",
                StaffingRecommendation = seasonRevenue > avgSeasonalRevenue ? "Increase staffing for peak season" : "Standard staffing sufficient"
            });
        }

        return seasonalPatterns;
    }

    /// <summary>
    /// Month is always between 1 and 12, so the "Unknown" arm is never reached for a valid
    /// DateTime.
    /// </summary>
    private string GetSeason(DateTime date)
    {
        return date.Month switch
        {
            12 or 1 or 2 => "Winter",
            3 or 4 or 5 => "Spring", 
            6 or 7 or 8 => "Summer",
            9 or 10 or 11 => "Fall",
            _ => "Unknown"
        };
    }

    /// <summary>
    /// The members LastVisit, TotalSpend and VisitCount are bound at run time through dynamic, so
    /// renaming them in the caller's anonymous type compiles cleanly but throws here.
    /// </summary>
    private CustomerRetentionMetrics CalculateRetentionMetrics(IEnumerable<dynamic> customerData)
    {
        var customerList = customerData.ToList();
        var totalCustomers = customerList.Count;
        // "Returning" means any visit within the last 90 days. For example, 70 such customers out
        // of 100 give a retention rate of 70 and a churn rate of 30.
        var returningCustomers = customerList.Count(c => c.LastVisit > DateTime.Now.AddDays(-90)); // 90 days threshold

        // AverageCustomerLifespan and NewCustomerAcquisitionRate are fixed constants, not computed
        // from the data. ReturningCustomerRate counts customers with more than one paid order.
        return new CustomerRetentionMetrics
        {
            RetentionRate = totalCustomers > 0 ? (decimal)returningCustomers / totalCustomers * 100 : 0,
            ChurnRate = totalCustomers > 0 ? (decimal)(totalCustomers - returningCustomers) / totalCustomers * 100 : 0,
            AverageCustomerLifespan = 365,
            CustomerLifetimeValue = customerList.Any() ? customerList.Average(c => (decimal)c.TotalSpend) : 0,
            NewCustomerAcquisitionRate = 15,
            ReturningCustomerRate = totalCustomers > 0 ? (decimal)customerList.Count(c => c.VisitCount > 1) * 100.0m / totalCustomers : 0
        };
    }

    // AI-Enhanced Methods - Using DeepSeekService for consistency
    private async Task<string> GenerateRevenueInsightsAsync(RevenueTrendAnalysis analysis)
    {
        // The prompt reads PeakSalesHours, so it must be built after those are assigned. The top
        // three hours appear with their revenue rounded to whole units.
        var prompt = $@"Analyze this salon revenue data and provide insights:
- Current month revenue: ${analysis.CurrentMonthRevenue:F2}
- Previous month revenue: ${analysis.PreviousMonthRevenue:F2}
- Growth rate: {analysis.GrowthPercentage:F1}%
- Peak sales hours: {string.Join(", ", analysis.PeakSalesHours.Take(3).Select(p => $"{p.Hour}:00 (${p.Revenue:F0})"))}

Provide 3-4 concise insights about revenue trends and growth opportunities.";
        
        try
        {
            return await _deepSeekService.GetChatCompletionAsync(prompt);
        }
        catch
        {
            // Any failure of the chat call, including transport or parsing errors, is replaced by
            // this fixed sentence, so the revenue analysis never fails because of the AI step.
            return "Revenue analysis indicates stable growth patterns with opportunities for optimization during peak hours.";
        }
    }

    private async Task<string> GenerateProductInsightsAsync(ProductPerformanceAnalysis analysis)
    {
        // These lists are already sorted by revenue, so Take(3) picks the top earners. An empty
        // list leaves a blank in the prompt.
        var topServices = string.Join(", ", analysis.ServicePerformance.Take(3).Select(s => $"{s.ServiceName} (${s.Revenue:F0})"));
        var decliningServices = string.Join(", ", analysis.DecliningServices.Take(3).Select(s => s.ServiceName));
        
        var prompt = $@"Analyze this salon service performance data:
- Top performing services: {topServices}
- Declining services: {decliningServices}
- Most profitable margins: {string.Join(", ", analysis.ProfitabilityRanking.Take(3).Select(p => $"{p.ServiceName} ({p.ProfitMargin:F1}%)"))}

Provide insights on service optimization and growth strategies.";

        try
        {
            return await _deepSeekService.GetChatCompletionAsync(prompt);
        }
        catch
        {
            // This fixed text is returned whenever the chat call throws, so the product analysis
            // completes regardless of the AI service.
            return "Service analysis shows strong performance in core offerings with opportunities to improve declining services through targeted promotions.";
        }
    }

    private async Task<string> GenerateCustomerInsightsAsync(CustomerBehaviorAnalysis analysis)
    {
        // A null RetentionMetrics renders as an empty value in the prompt rather than throwing,
        // because of the conditional access.
        var prompt = $@"Analyze this salon customer behavior data:
- Customer segments: {string.Join(", ", analysis.CustomerSegments.Select(s => $"{s.SegmentName} ({s.CustomerCount} customers)"))}
- Churn risk customers: {analysis.ChurnRiskCustomers.Count}
- Retention rate: {analysis.RetentionMetrics?.RetentionRate:F1}%
- Top repeat services: {string.Join(", ", analysis.RepeatBookingServices.Take(3).Select(s => s.ServiceName))}

Provide insights on customer behavior patterns and retention opportunities.";

        try
        {
            return await _deepSeekService.GetChatCompletionAsync(prompt);
        }
        catch
        {
            // This canned insight is returned whenever the chat call throws.
            return "Customer analysis reveals strong loyalty in core segments with targeted retention opportunities for at-risk customers.";
        }
    }

    private async Task<string> GenerateRetentionStrategiesAsync(CustomerBehaviorAnalysis analysis)
    {
        // Depends on the churn list and retention metrics computed earlier in the customer
        // analysis.
        var prompt = $@"Based on this salon customer data, suggest retention strategies:
- {analysis.ChurnRiskCustomers.Count} customers at risk of churn
- Average customer lifetime value: ${analysis.RetentionMetrics?.CustomerLifetimeValue:F2}
- Current retention rate: {analysis.RetentionMetrics?.RetentionRate:F1}%

Provide 5 specific, actionable retention strategies.";

        try
        {
            return await _deepSeekService.GetChatCompletionAsync(prompt);
        }
        catch
        {
            // This fixed five-item list stands in for the AI response whenever the chat call
            // throws.
            return "Recommended retention strategies:\n1. Implement loyalty rewards program\n2. Send personalized re-engagement offers\n3. Follow up with customers after 45 days\n4. Create VIP experiences for high-value customers\n5. Use seasonal promotions to drive repeat visits";
        }
    }

    /// <summary>
    /// Builds rule-based insights and recommendations from the three analyses, stores them on the
    /// report, and then asks the chat service to summarise them. The null-conditional comparisons
    /// evaluate to false when a section is missing, so absent sections add nothing.
    /// </summary>
    private async Task GenerateExecutiveSummaryAsync(SalesAnalyticsReport report)
    {
        // Extract key insights
        var insights = new List<string>();
        var recommendations = new List<string>();

        // Revenue insights
        if (report.RevenueTrends?.GrowthPercentage > 10)
            insights.Add($"Strong revenue growth of {report.RevenueTrends.GrowthPercentage:F1}% month-over-month");
        else if (report.RevenueTrends?.GrowthPercentage < -5)
            insights.Add($"Revenue decline of {Math.Abs(report.RevenueTrends.GrowthPercentage):F1}% requires attention");

        // Product insights
        if (report.ProductPerformance?.DecliningServices?.Count > 0)
            insights.Add($"{report.ProductPerformance.DecliningServices.Count} services showing declining performance");

        // Customer insights
        if (report.CustomerBehavior?.ChurnRiskCustomers?.Count > 0)
            insights.Add($"{report.CustomerBehavior.ChurnRiskCustomers.Count} customers at risk of churning");

        // Set actionable recommendations
        if (report.RevenueTrends?.PeakSalesHours?.Any() == true)
            recommendations.Add($"Optimize staffing during peak hour: {report.RevenueTrends.PeakSalesHours.First().Hour}:00");

        // DecliningServices is sorted by revenue, so the recommendation names the highest-earning
        // declining service.
        if (report.ProductPerformance?.DecliningServices?.Any() == true)
            recommendations.Add($"Implement promotions for declining service: {report.ProductPerformance.DecliningServices.First().ServiceName}");

        if (report.CustomerBehavior?.ChurnRiskCustomers?.Any() == true)
            recommendations.Add("Launch targeted retention campaign for at-risk customers");

        // Insights and recommendations are stored before the AI call, so they remain on the report
        // even if the summary falls back to canned text.
        report.KeyInsights = insights;
        report.ActionableRecommendations = recommendations;

        // Generate AI executive summary
        var prompt = $@"Create an executive summary for this salon analytics report:
Key Insights: {string.Join("; ", insights)}
Recommendations: {string.Join("; ", recommendations)}
Report Period: {report.ReportPeriod}

Write a 2-3 sentence executive summary highlighting the most important findings.";

        try
        {
            report.ExecutiveSummary = await _deepSeekService.GetChatCompletionAsync(prompt);
        }
        catch
        {
            // The fallback summary reports only the counts of insights and recommendations, for
            // example "shows 2 key insights and 3 actionable recommendations".
            report.ExecutiveSummary = $"Analytics report for {report.ReportPeriod} shows {insights.Count} key insights and {recommendations.Count} actionable recommendations for business optimization.";
        }
    }
}
