/*
 * Serves daily sales totals and orders for a date range. It splits the range into calendar-month
 * segments, reads ended months from JSON files under the app data directory, and goes to the order
 * service for everything else. CreateQueryPlan builds the segments. The two GetXForDateRangeAsync
 * methods try the plan's cacheable segments through the Load methods, send misses and API segments
 * to the order service, and write back any whole, ended month fetched with the "All" filter
 * through the Save methods. Both read paths share the query counters, which feed the logged hit
 * rate and GetCacheStatsAsync. Any exception in a read path drops the partial result and refetches
 * the whole range from the order service in one call.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Prinozo.POS.Salon.Models;
using Prinozo.DataModels.Dto;
using Microsoft.Maui.Storage;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Monthly cache service that manages cached data for complete calendar months
/// </summary>
public class MonthlyCacheService : IMonthlyCacheService
{
    /// <summary>
    /// Supplies all uncached data and the whole-range fallback when a read path throws.
    /// </summary>
    private readonly IOrderService _orderService;
    private readonly ILogger<MonthlyCacheService> _logger;
    
    // Cache directory structure
    private readonly string _cacheDirectory;
    /// <summary>
    /// Sales and order files live in separate folders under the cache root, one file per month
    /// each. The constructor creates both folders, so later reads and writes never check for them.
    /// </summary>
    private readonly string _salesCacheSubDir;
    private readonly string _orderCacheSubDir;
    
    // Performance tracking
    private int _totalQueries = 0;
    /// <summary>
    /// Both counters live only as long as this instance and are not saved. _cacheHits adds one per
    /// month segment served from disk and _totalQueries adds one per call, so a three-month query
    /// served fully from disk adds 3 hits and 1 query.
    /// </summary>
    private int _cacheHits = 0;

    // Cache file naming constants
    private const string SALES_CACHE_PREFIX = "sales_";
    /// <summary>
    /// Cleanup and stats find files by the pattern prefix, any text, extension, so other files in
    /// these folders are ignored.
    /// </summary>
    private const string ORDER_CACHE_PREFIX = "orders_";
    private const string CACHE_FILE_EXTENSION = ".json";

    /// <summary>
    /// Directory.CreateDirectory creates missing parent folders and does not fail when the folder
    /// already exists, so repeated construction works.
    /// </summary>
    public MonthlyCacheService(IOrderService orderService, ILogger<MonthlyCacheService> logger)
    {
        _orderService = orderService;
        _logger = logger;
        
        // Setup cache directories using MAUI FileSystem
        _cacheDirectory = Path.Combine(FileSystem.AppDataDirectory, "monthly_cache");
        _salesCacheSubDir = Path.Combine(_cacheDirectory, "sales");
        _orderCacheSubDir = Path.Combine(_cacheDirectory, "orders");
        
        // Ensure directories exist
        Directory.CreateDirectory(_salesCacheSubDir);
        Directory.CreateDirectory(_orderCacheSubDir);
    }

    /// <summary>
    /// Get sales data for a date range using monthly cache
    /// </summary>
    public async Task<List<SaleAmountDailyDto>> GetSalesDataForDateRangeAsync(DateTime startDate, DateTime endDate, string statusFilter = "All")
    {
        // Counted before the try, so a call that ends in the fallback still raises the query count
        // but adds no hits.
        _totalQueries++;
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
        
        try
        {
            _logger.LogInformation("Getting sales data using monthly cache for date range {StartDate} to {EndDate}", startDate, endDate);
            
            // Create query plan
            var queryPlan = CreateQueryPlan(startDate, endDate);
            // Rows from cache hits and from API segments are appended in processing order, cached
            // months first, and sorted only when returned.
            var allSalesData = new List<SaleAmountDailyDto>();
            var cacheHitsThisQuery = 0;

            // Process cacheable segments first (fast)
            var segmentsToLoadFromApi = new List<MonthSegment>();
            
            // Each segment in the plan's cacheable list is tried against its month file. A partial
            // segment still reads the whole month file and keeps only its own days: a range
            // starting 2024-01-15 keeps January days from the 15th on.
            foreach (var segment in queryPlan.CacheableSegments)
            {
                var cachedMonth = await LoadMonthlySalesCacheAsync(segment.Year, segment.Month);
                // A missing file, an unreadable file, a file with no days and a status filter
                // other than "All" all count as a miss, and that month is fetched from the server
                // again.
                if (statusFilter == "All" && cachedMonth != null && cachedMonth.DailyData.Any())
                {
                    // Filter cached data to the segment's specific date range
                    var segmentData = cachedMonth.DailyData
                        .Where(d => d.Date >= segment.StartDate && d.Date <= segment.EndDate)
                        .ToList();
                    
                    allSalesData.AddRange(segmentData);
                    cacheHitsThisQuery++;
                    _logger.LogInformation("📁 Cache HIT: Loaded {Count} days for {MonthKey} from cache", segmentData.Count, segment.MonthKey);
                }
                else
                {
                    _logger.LogInformation("📁 Cache MISS: {MonthKey} not in cache, will fetch from API", segment.MonthKey);
                    // A missed segment is fetched with the same boundaries and, if it is a whole
                    // ended month, written back to disk after the fetch.
                    segmentsToLoadFromApi.Add(segment);
                }
            }

            // Add non-cacheable segments to API list
            segmentsToLoadFromApi.AddRange(queryPlan.ApiSegments);

            // Load API segments (slow)
            if (segmentsToLoadFromApi.Any())
            {
                _logger.LogInformation("🌐 Loading {Count} segments from API: {Segments}", 
                    segmentsToLoadFromApi.Count, string.Join(", ", segmentsToLoadFromApi.Select(s => s.MonthKey)));
                
                // A failing segment is logged and rethrown inside LoadApiSegments, so the
                // fallback below loads the whole range.
                await LoadApiSegments(segmentsToLoadFromApi, allSalesData, statusFilter);
            }

            // Hits join the shared total only after every segment succeeded. A throwing segment
            // skips this line, so its query counts but its hits do not.
            _cacheHits += cacheHitsThisQuery;
            stopwatch.Stop();

            // TotalSegments is the size of both plan lists combined. The rate is instance-wide
            // hits per query, so it exceeds 100% when queries span several cached months.
            _logger.LogInformation("🎯 Monthly Cache Query Complete: {Count} days loaded in {ElapsedMs}ms ({CacheHits}/{TotalSegments} segments from cache, {HitRate:P0} hit rate)", 
                allSalesData.Count, stopwatch.ElapsedMilliseconds, cacheHitsThisQuery, 
                queryPlan.CacheableSegments.Count + queryPlan.ApiSegments.Count, 
                _totalQueries > 0 ? (double)_cacheHits / _totalQueries : 0);

            // Sort by date
            return allSalesData.OrderBy(d => d.Date).ToList();
        }
        catch (Exception ex)
        {
            // Asks for the original range and filter in one call and ignores any rows already
            // gathered. An exception from this call is not caught and reaches the caller.
            _logger.LogError(ex, "Error getting sales data with monthly cache for date range {StartDate} to {EndDate}", startDate, endDate);
            
            // Fallback to API
            return await _orderService.GetSaleAmountReportPerDayAsync(startDate, endDate, statusFilter);
        }
    }

    /// <summary>
    /// Get orders for a date range using monthly cache
    /// </summary>
    public async Task<List<SaleOrderDto>> GetOrdersForDateRangeAsync(DateTime startDate, DateTime endDate, string statusFilter = "All")
    {
        // As in the sales path, counted even when the call falls back.
        _totalQueries++;
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
        
        try
        {
            _logger.LogInformation("Getting orders using monthly cache for date range {StartDate} to {EndDate}", startDate, endDate);
            
            // Create query plan
            var queryPlan = CreateQueryPlan(startDate, endDate);
            var allOrders = new List<SaleOrderDto>();
            var cacheHitsThisQuery = 0;

            // Process cacheable segments first (fast)
            var segmentsToLoadFromApi = new List<MonthSegment>();
            
            foreach (var segment in queryPlan.CacheableSegments)
            {
                var cachedMonth = await LoadMonthlyOrderCacheAsync(segment.Year, segment.Month);
                // Unlike the sales path, order files serve any status filter. They hold every
                // status, and the filter is applied here in memory as an exact, case-sensitive
                // match on Status.
                if (cachedMonth != null && cachedMonth.Orders.Any())
                {
                    // Filter cached data to the segment's specific date range and status
                    var segmentOrders = cachedMonth.Orders
                        .Where(o => o.Time.Date >= segment.StartDate && o.Time.Date <= segment.EndDate)
                        .Where(o => statusFilter == "All" || o.Status == statusFilter)
                        .ToList();
                    
                    allOrders.AddRange(segmentOrders);
                    // A hit is counted even when the date and status filters leave no orders for
                    // the segment.
                    cacheHitsThisQuery++;
                    _logger.LogInformation("📁 Cache HIT: Loaded {Count} orders for {MonthKey} from cache", segmentOrders.Count, segment.MonthKey);
                }
                else
                {
                    _logger.LogInformation("📁 Cache MISS: {MonthKey} not in cache, will fetch from API", segment.MonthKey);
                    segmentsToLoadFromApi.Add(segment);
                }
            }

            // Add non-cacheable segments to API list
            segmentsToLoadFromApi.AddRange(queryPlan.ApiSegments);

            // Load API segments (slow)
            if (segmentsToLoadFromApi.Any())
            {
                _logger.LogInformation("🌐 Loading {Count} segments from API: {Segments}", 
                    segmentsToLoadFromApi.Count, string.Join(", ", segmentsToLoadFromApi.Select(s => s.MonthKey)));
                
                // Each segment is fetched on its own. A failure is logged and rethrown, so the
                // fallback below loads the whole range.
                foreach (var segment in segmentsToLoadFromApi)
                {
                    try
                    {
                        // The service applies the status filter here, so these orders already
                        // match it before they are appended.
                        var orders = await _orderService.GetOrdersByDateRangeAsync(segment.StartDate, segment.EndDate, statusFilter);
                        allOrders.AddRange(orders);
                        
                        _logger.LogInformation("🌐 API: Loaded {Count} orders for segment {StartDate} to {EndDate}", 
                            orders.Count, segment.StartDate, segment.EndDate);
                        
                        // Cache complete months for future use
                        if (statusFilter == "All" && segment.IsCompleteMonth && IsMonthComplete(segment.Year, segment.Month))
                        {
                            // Written only for "All", a whole segment and an ended month, so the
                            // file holds every order of a finished month. An empty result is still
                            // written, but the next load rejects and deletes it because
                            // IsCacheValid needs at least one order.
                            await CacheCompleteMonthOrders(segment.Year, segment.Month, orders);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogWarning(ex, "Failed to load orders for segment {StartDate} to {EndDate}", segment.StartDate, segment.EndDate);
                        throw;
                    }
                }
            }

            _cacheHits += cacheHitsThisQuery;
            stopwatch.Stop();

            _logger.LogInformation("🎯 Monthly Cache Query Complete: {Count} orders loaded in {ElapsedMs}ms ({CacheHits}/{TotalSegments} segments from cache, {HitRate:P0} hit rate)", 
                allOrders.Count, stopwatch.ElapsedMilliseconds, cacheHitsThisQuery, 
                queryPlan.CacheableSegments.Count + queryPlan.ApiSegments.Count, 
                _totalQueries > 0 ? (double)_cacheHits / _totalQueries : 0);

            // Sort by time
            return allOrders.OrderBy(o => o.Time).ToList();
        }
        catch (Exception ex)
        {
            // Same whole-range fallback as the sales path; orders already gathered from cache or
            // earlier segments are dropped.
            _logger.LogError(ex, "Error getting orders with monthly cache for date range {StartDate} to {EndDate}", startDate, endDate);
            
            // Fallback to API
            return await _orderService.GetOrdersByDateRangeAsync(startDate, endDate, statusFilter);
        }
    }

    /// <summary>
    /// Save monthly sales cache to local file
    /// </summary>
    public async Task SaveMonthlySalesCacheAsync(MonthlySalesCache cache)
    {
        try
        {
            // The name comes from cache.MonthKey, while the Load and Invalidate methods rebuild
            // the key as yyyy-MM from year and month. A file is only found again if MonthKey gives
            // that same form.
            var fileName = $"{SALES_CACHE_PREFIX}{cache.MonthKey}{CACHE_FILE_EXTENSION}";
            var filePath = Path.Combine(_salesCacheSubDir, fileName);
            
            // CachedAt is stamped in UTC on the passed object itself, so the caller's instance
            // changes too.
            cache.CachedAt = DateTime.UtcNow;
            // The camel-case policy must match the one LoadMonthlySalesCacheAsync uses, or
            // properties will not map back on load.
            var json = JsonSerializer.Serialize(cache, new JsonSerializerOptions
            {
                WriteIndented = false,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            });
            
            // WriteAllTextAsync replaces any existing file for the month, so a re-fetch overwrites
            // the earlier copy.
            await File.WriteAllTextAsync(filePath, json);
            
            // Size is the JSON character count divided by 1024 with integer division, so 3000
            // characters log as 2KB.
            _logger.LogInformation("💾 Saved monthly sales cache for {MonthKey} ({Count} days, {Size}KB)", 
                cache.MonthKey, cache.DailyData.Count, json.Length / 1024);
        }
        catch (Exception ex)
        {
            // Save errors are logged and swallowed. The caller keeps its fetched data, and the
            // month is fetched again on a later query.
            _logger.LogError(ex, "Failed to save monthly sales cache for {MonthKey}", cache.MonthKey);
        }
    }

    /// <summary>
    /// Save monthly orders cache to local file
    /// </summary>
    public async Task SaveMonthlyOrderCacheAsync(MonthlyOrderCache cache)
    {
        try
        {
            // Same naming, camel-case and overwrite rules as the sales save, in the orders folder.
            var fileName = $"{ORDER_CACHE_PREFIX}{cache.MonthKey}{CACHE_FILE_EXTENSION}";
            var filePath = Path.Combine(_orderCacheSubDir, fileName);
            
            cache.CachedAt = DateTime.UtcNow;
            var json = JsonSerializer.Serialize(cache, new JsonSerializerOptions
            {
                WriteIndented = false,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            });
            
            await File.WriteAllTextAsync(filePath, json);
            
            _logger.LogInformation("💾 Saved monthly order cache for {MonthKey} ({Count} orders, {Size}KB)", 
                cache.MonthKey, cache.Orders.Count, json.Length / 1024);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to save monthly order cache for {MonthKey}", cache.MonthKey);
        }
    }

    /// <summary>
    /// Load monthly sales cache from local file
    /// </summary>
    public async Task<MonthlySalesCache?> LoadMonthlySalesCacheAsync(int year, int month)
    {
        try
        {
            // The key is a zero-padded year and month: year 2024, month 3 gives 2024-03 and the
            // file sales_2024-03.json.
            var monthKey = $"{year:0000}-{month:00}";
            var fileName = $"{SALES_CACHE_PREFIX}{monthKey}{CACHE_FILE_EXTENSION}";
            var filePath = Path.Combine(_salesCacheSubDir, fileName);
            
            // A missing file is an ordinary miss and returns null without a log entry.
            if (!File.Exists(filePath))
            {
                return null;
            }
            
            var json = await File.ReadAllTextAsync(filePath);
            // Malformed JSON throws and lands in the catch below, which returns null but leaves
            // the file in place. Only a file that parses is checked and possibly deleted.
            var cache = JsonSerializer.Deserialize<MonthlySalesCache>(json, new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            });
            
            // Validate cache
            if (cache == null || !IsCacheValid(cache))
            {
                // A file that parses but fails IsCacheValid is deleted here, so the next query
                // fetches that month again and may rewrite it.
                _logger.LogWarning("Invalid cache file detected, deleting: {FilePath}", filePath);
                File.Delete(filePath);
                return null;
            }
            
            return cache;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to load monthly sales cache for {Year}-{Month}", year, month);
            return null;
        }
    }

    /// <summary>
    /// Load monthly orders cache from local file
    /// </summary>
    public async Task<MonthlyOrderCache?> LoadMonthlyOrderCacheAsync(int year, int month)
    {
        try
        {
            // Mirrors the sales load: same key format, deletion of files that parse but fail
            // validation, and null on any exception.
            var monthKey = $"{year:0000}-{month:00}";
            var fileName = $"{ORDER_CACHE_PREFIX}{monthKey}{CACHE_FILE_EXTENSION}";
            var filePath = Path.Combine(_orderCacheSubDir, fileName);
            
            if (!File.Exists(filePath))
            {
                return null;
            }
            
            var json = await File.ReadAllTextAsync(filePath);
            var cache = JsonSerializer.Deserialize<MonthlyOrderCache>(json, new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            });
            
            // Validate cache
            if (cache == null || !IsCacheValid(cache))
            {
                _logger.LogWarning("Invalid cache file detected, deleting: {FilePath}", filePath);
                File.Delete(filePath);
                return null;
            }
            
            return cache;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to load monthly order cache for {Year}-{Month}", year, month);
            return null;
        }
    }

    /// <summary>
    /// Create optimized query plan with cache segments
    /// </summary>
    public MonthlyQueryPlan CreateQueryPlan(DateTime startDate, DateTime endDate)
    {
        var queryPlan = new MonthlyQueryPlan
        {
            OriginalStartDate = startDate,
            OriginalEndDate = endDate
        };

        // Iteration starts at the first day of the start month, so a start of 2024-01-15 begins at
        // 2024-01-01, and the first segment is clamped to the 15th.
        var currentMonth = new DateTime(startDate.Year, startDate.Month, 1);
        
        // Runs while the month's first day is not after endDate. For 2024-01-15 to 2024-03-10 this
        // yields Jan 15–31, Feb 1–29 and Mar 1–10, and only February is a complete month. An
        // endDate before the first day of the start month gives an empty plan.
        while (currentMonth <= endDate)
        {
            var monthStart = currentMonth;
            // The last day of the month at midnight: February 2024 gives 2024-02-29.
            var monthEnd = currentMonth.AddMonths(1).AddDays(-1);
            
            // Determine actual segment dates within this month
            var segmentStart = startDate > monthStart ? startDate : monthStart;
            // The clamp keeps the caller's time of day. A start of 08:00 on the 1st is later than
            // midnight, so that month is not complete. An end later than midnight on the last day
            // clamps to the month end, so that month still counts as complete.
            var segmentEnd = endDate < monthEnd ? endDate : monthEnd;
            
            // CanUseCache depends only on whether the month has ended, not on IsCompleteMonth, so
            // a partial segment of a past month can still be served from that month's file. Both
            // date flags read DateTime.Today at the moment the plan is built.
            var segment = new MonthSegment
            {
                Year = currentMonth.Year,
                Month = currentMonth.Month,
                StartDate = segmentStart,
                EndDate = segmentEnd,
                IsCompleteMonth = segmentStart == monthStart && segmentEnd == monthEnd,
                IsCurrentMonth = currentMonth.Year == DateTime.Today.Year && currentMonth.Month == DateTime.Today.Month,
                CanUseCache = IsMonthComplete(currentMonth.Year, currentMonth.Month)
            };

            // Segments are appended in ascending month order, one per calendar month touched.
            queryPlan.Segments.Add(segment);
            
            currentMonth = currentMonth.AddMonths(1);
        }

        return queryPlan;
    }

    /// <summary>
    /// Check if a month is complete (today is past the month's last day)
    /// </summary>
    public bool IsMonthComplete(int year, int month)
    {
        // Uses the local DateTime.Today. The month end is midnight of its last day, so March 2024
        // counts as ended only from 2024-04-01, and the current or a future month never does.
        var today = DateTime.Today;
        var monthEnd = new DateTime(year, month, DateTime.DaysInMonth(year, month));
        
        return today > monthEnd;
    }

    /// <summary>
    /// Check if monthly sales cache is valid
    /// </summary>
    public async Task<bool> IsMonthlySalesCacheValidAsync(int year, int month)
    {
        // The load already deletes invalid files and returns null for them, so this is true only
        // when a readable, valid file exists. A check can therefore delete a bad file as a side
        // effect.
        var cache = await LoadMonthlySalesCacheAsync(year, month);
        return cache != null && IsCacheValid(cache);
    }

    /// <summary>
    /// Check if monthly order cache is valid
    /// </summary>
    public async Task<bool> IsMonthlyOrderCacheValidAsync(int year, int month)
    {
        var cache = await LoadMonthlyOrderCacheAsync(year, month);
        return cache != null && IsCacheValid(cache);
    }

    /// <summary>
    /// Invalidate cache for specific month
    /// </summary>
    public async Task InvalidateMonthCacheAsync(int year, int month)
    {
        // Removes whichever of the month's two files exist. Nothing here awaits, so the work runs
        // synchronously and file errors are not caught.
        var monthKey = $"{year:0000}-{month:00}";
        
        // Delete sales cache
        var salesFilePath = Path.Combine(_salesCacheSubDir, $"{SALES_CACHE_PREFIX}{monthKey}{CACHE_FILE_EXTENSION}");
        if (File.Exists(salesFilePath))
        {
            File.Delete(salesFilePath);
            _logger.LogInformation("🗑️ Invalidated sales cache for {MonthKey}", monthKey);
        }
        
        // Delete orders cache
        var orderFilePath = Path.Combine(_orderCacheSubDir, $"{ORDER_CACHE_PREFIX}{monthKey}{CACHE_FILE_EXTENSION}");
        if (File.Exists(orderFilePath))
        {
            File.Delete(orderFilePath);
            _logger.LogInformation("🗑️ Invalidated orders cache for {MonthKey}", monthKey);
        }
    }

    /// <summary>
    /// Clean up old cache files
    /// </summary>
    public async Task CleanupOldCacheAsync(TimeSpan maxAge)
    {
        // Age is measured from each file's last write time, not the month it holds. A maxAge of 30
        // days deletes every file not rewritten in the last 30 days. File errors are not caught
        // here.
        var cutoffTime = DateTime.UtcNow - maxAge;
        var deletedCount = 0;
        
        // Clean up sales cache
        foreach (var filePath in Directory.GetFiles(_salesCacheSubDir, $"{SALES_CACHE_PREFIX}*{CACHE_FILE_EXTENSION}"))
        {
            var fileInfo = new FileInfo(filePath);
            if (fileInfo.LastWriteTimeUtc < cutoffTime)
            {
                File.Delete(filePath);
                deletedCount++;
            }
        }
        
        // Clean up orders cache
        foreach (var filePath in Directory.GetFiles(_orderCacheSubDir, $"{ORDER_CACHE_PREFIX}*{CACHE_FILE_EXTENSION}"))
        {
            var fileInfo = new FileInfo(filePath);
            if (fileInfo.LastWriteTimeUtc < cutoffTime)
            {
                File.Delete(filePath);
                deletedCount++;
            }
        }
        
        if (deletedCount > 0)
        {
            _logger.LogInformation("🧹 Cleaned up {Count} old cache files older than {MaxAge}", deletedCount, maxAge);
        }
    }

    /// <summary>
    /// Get cache statistics
    /// </summary>
    public async Task<MonthlyCacheStats> GetCacheStatsAsync()
    {
        // Counters are copied before any file work, so they are returned even if the folder scan
        // fails.
        var stats = new MonthlyCacheStats
        {
            TotalQueries = _totalQueries,
            CacheHits = _cacheHits,
            CacheHitRate = _totalQueries > 0 ? (double)_cacheHits / _totalQueries : 0
        };
        
        try
        {
            var salesFiles = Directory.GetFiles(_salesCacheSubDir, $"{SALES_CACHE_PREFIX}*{CACHE_FILE_EXTENSION}");
            var orderFiles = Directory.GetFiles(_orderCacheSubDir, $"{ORDER_CACHE_PREFIX}*{CACHE_FILE_EXTENSION}");
            
            // Months are counted from sales files alone, while the size below sums files from both
            // folders.
            stats.TotalCachedMonths = salesFiles.Length; // Counted from sales cache files
            
            // Calculate total cache size
            long totalSize = 0;
            foreach (var file in salesFiles.Concat(orderFiles))
            {
                totalSize += new FileInfo(file).Length;
            }
            stats.TotalCacheSizeBytes = totalSize;
            
            // Find oldest and newest cache files
            if (salesFiles.Any())
            {
                // Oldest and newest are creation times of sales files, not the calendar months
                // stored in them.
                var fileInfos = salesFiles.Select(f => new FileInfo(f)).ToList();
                var oldestFile = fileInfos.OrderBy(f => f.CreationTimeUtc).First();
                var newestFile = fileInfos.OrderByDescending(f => f.CreationTimeUtc).First();
                
                stats.OldestCachedMonth = oldestFile.CreationTimeUtc;
                stats.NewestCachedMonth = newestFile.CreationTimeUtc;
            }
        }
        catch (Exception ex)
        {
            // On failure the stats keep the counters and whatever file figures were set before the
            // error.
            _logger.LogError(ex, "Error calculating cache stats");
        }
        
        return stats;
    }

    /// <summary>
    /// Get cache directory path
    /// </summary>
    public string GetCacheDirectory()
    {
        // The root that holds both the sales and orders folders.
        return _cacheDirectory;
    }

    // Private helper methods
    private bool IsCacheValid<T>(T cache) where T : class
    {
        // Apart from null, each known type needs at least one record and a non-empty CacheVersion.
        // This class never sets CacheVersion itself, so saved files pass only if the model
        // supplies a version.
        if (cache == null)
            return false;
            
        // Basic validation
        if (cache is MonthlySalesCache salesCache)
        {
            return salesCache.DailyData?.Any() == true && !string.IsNullOrEmpty(salesCache.CacheVersion);
        }
        
        if (cache is MonthlyOrderCache orderCache)
        {
            return orderCache.Orders?.Any() == true && !string.IsNullOrEmpty(orderCache.CacheVersion);
        }
        
        // Any other type is accepted with no checks.
        return true;
    }

    /// <summary>
    /// Appends each segment's daily rows to the caller's list in order and caches eligible whole
    /// months as it goes. A failure stops the loop and rethrows, so months cached before the
    /// failure stay on disk while the caller falls back.
    /// </summary>
    private async Task LoadApiSegments(List<MonthSegment> apiSegments, List<SaleAmountDailyDto> allSalesData, string statusFilter)
    {
        foreach (var segment in apiSegments)
        {
            try
            {
                var segmentData = await _orderService.GetSaleAmountReportPerDayAsync(segment.StartDate, segment.EndDate, statusFilter);
                allSalesData.AddRange(segmentData);
                
                _logger.LogInformation("🌐 API: Loaded {Count} days for segment {StartDate} to {EndDate}", 
                    segmentData.Count, segment.StartDate, segment.EndDate);
                
                // Cache complete months for future use
                if (statusFilter == "All" && segment.IsCompleteMonth && IsMonthComplete(segment.Year, segment.Month))
                {
                    // Same conditions as for orders. An empty result is still written, but the
                    // next load deletes it because validation needs at least one day.
                    await CacheCompleteMonthSales(segment.Year, segment.Month, segmentData);
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to load sales data for segment {StartDate} to {EndDate}", segment.StartDate, segment.EndDate);
                throw;
            }
        }
    }

    private async Task CacheCompleteMonthSales(int year, int month, List<SaleAmountDailyDto> salesData)
    {
        try
        {
            // ToList makes a new list, so later changes to the caller's list do not reach the
            // cached object.
            var cache = new MonthlySalesCache
            {
                Year = year,
                Month = month,
                DailyData = salesData.ToList(),
                IsComplete = true
            };
            
            // SaveMonthlySalesCacheAsync catches its own errors, so this success message is logged
            // even when the write failed. This catch covers only building the object.
            await SaveMonthlySalesCacheAsync(cache);
            _logger.LogInformation("📦 Cached complete month {Year}-{Month:00} sales data ({Count} days)", year, month, salesData.Count);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to cache complete month sales for {Year}-{Month}", year, month);
        }
    }

    private async Task CacheCompleteMonthOrders(int year, int month, List<SaleOrderDto> orders)
    {
        try
        {
            // Same as the sales version: copies the list and relies on the save method's own error
            // handling, so the success log follows a failed write too.
            var cache = new MonthlyOrderCache
            {
                Year = year,
                Month = month,
                Orders = orders.ToList(),
                IsComplete = true
            };
            
            await SaveMonthlyOrderCacheAsync(cache);
            _logger.LogInformation("📦 Cached complete month {Year}-{Month:00} order data ({Count} orders)", year, month, orders.Count);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to cache complete month orders for {Year}-{Month}", year, month);
        }
    }
}
