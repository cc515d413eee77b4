using CommunityToolkit.Maui.Views;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Service untuk mengelola navigasi dengan fitur string query dan custom header
/// </summary>
public interface INavigationService
{
    /// <summary>
    /// Navigasi ke halaman dengan rute yang ditentukan
    /// </summary>
    /// <param name="route">Nama rute halaman tujuan</param>
    /// <param name="animate">Opsi animasi (default: true)</param>
    Task NavigateToAsync(string route, bool animate = true);

    /// <summary>
    /// Navigasi ke halaman dengan rute dan parameter yang ditentukan
    /// </summary>
    /// <param name="route">Nama rute halaman tujuan</param>
    /// <param name="parameter">Parameter yang akan dikirim ke halaman tujuan</param>
    Task NavigateToAsync(string route, Dictionary<string, object> parameter);

    /// <summary>
    /// Kembali ke halaman sebelumnya
    /// </summary>
    Task GoBackAsync(bool animate = true);

    /// <summary>
    /// Kembali ke halaman awal
    /// </summary>
    Task GoBackToRootAsync(bool animate = true);

    /// <summary>
    /// Kembali ke halaman sebelumnya dengan parameter
    /// </summary>
    /// <param name="parameters">Parameter yang akan diterima oleh halaman yang dituju</param>
    Task GoBackAsync(Dictionary<string, object> parameters);

    /// <summary>
    /// Navigasi untuk menampilkan halaman sebagai popup
    /// </summary>
    /// <param name="popup">Popup yang akan ditampilkan</param>
    Task ShowPopUpAsync(Popup popup);

    /// <summary>
    /// Properti untuk mendapatkan halaman saat ini
    /// </summary>
    Page CurrentPage { get; }

    /// <summary>
    /// Menutup popup yang sedang terbuka
    /// </summary>
    Task ClosePopupAsync();

    /// <summary>
    /// Returns the current route as a string.
    /// </summary>
    string GetRoute();
}
