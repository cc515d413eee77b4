using System.Text.Json;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Interface untuk Cache Service yang menggunakan SQLite
/// </summary>
public interface ICacheService
{
    /// <summary>
    /// Mendapatkan data dari cache atau menjalankan fungsi jika tidak ada di cache
    /// </summary>
    /// <typeparam name="T">Tipe data yang dicache</typeparam>
    /// <param name="key">Kunci cache</param>
    /// <param name="factory">Fungsi untuk mendapatkan data jika tidak ada di cache</param>
    /// <param name="expiration">Lama waktu cache valid (opsional, default 5 menit)</param>
    /// <returns>Data yang diminta</returns>
    Task<T> GetOrCreateAsync<T>(string key, Func<Task<T>> factory, TimeSpan? expiration = null);

    /// <summary>
    /// Mendapatkan data dari cache
    /// </summary>
    /// <typeparam name="T">Tipe data yang dicache</typeparam>
    /// <param name="key">Kunci cache</param>
    /// <returns>Data yang diminta atau default jika tidak ada</returns>
    Task<T> GetAsync<T>(string key);

    /// <summary>
    /// Menyimpan data ke cache
    /// </summary>
    /// <typeparam name="T">Tipe data yang dicache</typeparam>
    /// <param name="key">Kunci cache</param>
    /// <param name="value">Data yang akan dicache</param>
    /// <param name="expiration">Lama waktu cache valid (opsional, default 5 menit)</param>
    Task SetAsync<T>(string key, T value, TimeSpan? expiration = null);

    /// <summary>
    /// Menghapus data dari cache
    /// </summary>
    /// <param name="key">Kunci cache</param>
    Task RemoveAsync(string key);

    /// <summary>
    /// Membersihkan seluruh cache
    /// </summary>
    Task ClearAsync();

    /// <summary>
    /// Membersihkan data cache yang sudah kedaluwarsa
    /// </summary>
    Task CleanupOldCacheAsync();
}
