using Prinozo.DataModels.Dto;
using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Interface untuk MonthlyCacheService yang menangani caching data penjualan per bulan
/// </summary>
public interface IMonthlyCacheService
{
    /// <summary>
    /// Mendapatkan data sales dengan strategi monthly cache
    /// </summary>
    Task<List<SaleAmountDailyDto>> GetSalesDataForDateRangeAsync(DateTime startDate, DateTime endDate, string statusFilter = "All");

    /// <summary>
    /// Mendapatkan data orders dengan strategi monthly cache
    /// </summary>
    Task<List<SaleOrderDto>> GetOrdersForDateRangeAsync(DateTime startDate, DateTime endDate, string statusFilter = "All");

    /// <summary>
    /// Simpan cache data sales untuk bulan tertentu
    /// </summary>
    Task SaveMonthlySalesCacheAsync(MonthlySalesCache cache);

    /// <summary>
    /// Simpan cache data orders untuk bulan tertentu
    /// </summary>
    Task SaveMonthlyOrderCacheAsync(MonthlyOrderCache cache);

    /// <summary>
    /// Load cache data sales untuk bulan tertentu
    /// </summary>
    Task<MonthlySalesCache?> LoadMonthlySalesCacheAsync(int year, int month);

    /// <summary>
    /// Load cache data orders untuk bulan tertentu
    /// </summary>
    Task<MonthlyOrderCache?> LoadMonthlyOrderCacheAsync(int year, int month);

    /// <summary>
    /// Validasi apakah cache bulan tertentu masih valid
    /// </summary>
    Task<bool> IsMonthlySalesCacheValidAsync(int year, int month);

    /// <summary>
    /// Validasi apakah cache bulan tertentu masih valid
    /// </summary>
    Task<bool> IsMonthlyOrderCacheValidAsync(int year, int month);

    /// <summary>
    /// Buat query plan untuk date range tertentu
    /// </summary>
    MonthlyQueryPlan CreateQueryPlan(DateTime startDate, DateTime endDate);

    /// <summary>
    /// Invalidate cache bulan tertentu (untuk transaksi baru)
    /// </summary>
    Task InvalidateMonthCacheAsync(int year, int month);

    /// <summary>
    /// Cleanup cache lama (lebih dari X hari)
    /// </summary>
    Task CleanupOldCacheAsync(TimeSpan maxAge);

    /// <summary>
    /// Get statistik cache
    /// </summary>
    Task<MonthlyCacheStats> GetCacheStatsAsync();

    /// <summary>
    /// Check apakah bulan sudah complete (tidak mungkin berubah lagi)
    /// </summary>
    bool IsMonthComplete(int year, int month);

    /// <summary>
    /// Get cache directory path
    /// </summary>
    string GetCacheDirectory();
}
