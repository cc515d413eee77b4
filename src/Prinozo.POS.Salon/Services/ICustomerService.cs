using Prinozo.DataModels.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Interface service untuk CustomerService
/// </summary>
public interface ICustomerService
{
    /// <summary>
    /// Memeriksa apakah pelanggan dengan nomor telepon tertentu sudah ada di database
    /// </summary>
    /// <param name="phone">Nomor telepon yang akan diperiksa</param>
    /// <returns>Tuple berisi status keberadaan dan data customer jika ada</returns>
    Task<(bool exists, CustomerDto customer)> CheckCustomerExistsByPhoneAsync(string phone);

    /// <summary>
    /// Memeriksa apakah pelanggan memiliki appointment hari ini berdasarkan nomor telepon
    /// </summary>
    /// <param name="phone">Nomor telepon pelanggan</param>
    /// <param name="date">Tanggal untuk memeriksa appointment</param>
    /// <returns>Tuple berisi status keberadaan dan daftar appointment</returns>
    Task<(bool hasAppointment, List<AppointmentDto> appointments)> CheckAppointmentByPhoneAndDateAsync(string phone, DateTime date);

    /// <summary>
    /// Melakukan check-in pelanggan tanpa nomor telepon
    /// </summary>
    /// <param name="signInDto">Object CustomerSignInDto berisi data check-in pelanggan</param>
    /// <returns>Tuple berisi status keberhasilan, data check-in, dan apakah ada appointment</returns>
    Task<(bool success, CustomerSignInDto signInData, bool hasAppointment)> SignInCustomerAsync(CustomerSignInDto signInDto);

    /// <summary>
    /// Mengambil daftar check-in pelanggan berdasarkan tanggal
    /// </summary>
    /// <param name="date">Tanggal untuk difilter (default: hari ini)</param>
    /// <returns>Daftar check-in pelanggan pada tanggal tersebut</returns>
    Task<List<CustomerSignInDto>> GetSignInsByDateAsync(DateTime date);

    /// <summary>
    /// Mengambil daftar check-in pelanggan berdasarkan status dan tanggal
    /// </summary>
    /// <param name="status">Status check-in yang ingin difilter</param>
    /// <param name="date">Tanggal untuk difilter</param>
    /// <returns>Daftar check-in pelanggan pada tanggal dan status tertentu</returns>
    Task<List<CustomerSignInDto>> GetSignInsByStatusAndDateAsync(string status, DateTime date);

    /// <summary>
    /// Memperbarui status check-in pelanggan
    /// </summary>
    /// <param name="signInId">ID check-in pelanggan</param>
    /// <param name="status">Status baru</param>
    /// <returns>Data check-in yang telah diperbarui</returns>
    Task<CustomerSignInDto> UpdateSignInStatusAsync(int signInId, string status);

    /// <summary>
    /// Mencari customer berdasarkan nomor telepon (pencarian parsial)
    /// </summary>
    /// <param name="phoneNumberPart">Bagian dari nomor telepon untuk dicari</param>
    /// <returns>Daftar customer yang nomor teleponnya mengandung nilai pencarian</returns>
    Task<List<CustomerDto>> SearchCustomersByPhoneAsync(string phoneNumberPart);

    /// <summary>
    /// Mendapatkan semua data customer berdasarkan rentang tanggal dari C_SaleOrder dan C_SaleOrderItem
    /// </summary>
    /// <param name="startDate">Tanggal awal periode</param>
    /// <param name="endDate">Tanggal akhir periode</param>
    /// <param name="page">Halaman yang diminta (mulai dari 1)</param>
    /// <param name="pageSize">Jumlah item per halaman</param>
    /// <returns>Hasil pagination dari laporan customer dalam periode yang ditentukan</returns>
    Task<PagedResult<CustomerReportDto>> GetCustomerReportByDateRangeAsync(DateTime startDate, DateTime endDate, int page = 1, int pageSize = 20);

    /// <summary>
    /// Mendapatkan semua data customer dengan informasi jumlah visit (tanpa batasan tanggal)
    /// </summary>
    /// <param name="page">Halaman yang diminta (mulai dari 1)</param>
    /// <param name="pageSize">Jumlah item per halaman</param>
    /// <param name="sortBy">Kolom pengurutan</param>
    /// <param name="sortAscending">Arah pengurutan</param>
    /// <param name="searchText">Teks pencarian untuk filter</param>
    /// <returns>Laporan semua customer dengan jumlah kunjungan mereka</returns>
    Task<PagedResult<CustomerReportDto>> GetAllCustomerReportAsync(
        int page = 1,
        int pageSize = 20,
        string sortBy = "FullName",
        bool sortAscending = true,
        string searchText = "");

    /// <summary>
    /// Mendapatkan laporan customer yang belum pernah datang dalam waktu tertentu
    /// </summary>
    /// <param name="periodInDays">Periode waktu dalam hari untuk pemeriksaan non-kunjungan</param>
    /// <param name="page">Halaman yang diminta (mulai dari 1)</param>
    /// <param name="pageSize">Jumlah item per halaman</param>
    /// <param name="sortBy">Kolom pengurutan</param>
    /// <param name="sortAscending">Arah pengurutan</param>
    /// <returns>Laporan customer yang belum pernah datang dalam periode tertentu</returns>
    Task<PagedResult<CustomerReportDto>> GetNonVisitCustomerReportAsync(
        int periodInDays = 30,
        int page = 1,
        int pageSize = 20,
        string sortBy = "DaysSinceLastVisit",
        bool sortAscending = false);

    /// <summary>
    /// Mendapatkan data customer berdasarkan ID dengan sales summary historis
    /// </summary>
    /// <param name="customerId">ID customer yang dicari</param>
    /// <returns>Data customer dan ringkasan penjualan historisnya, atau null jika tidak ditemukan</returns>
    Task<CustomerDto?> GetCustomerByIdAsync(int customerId);

    /// <summary>
    /// Memperbarui data customer di database
    /// </summary>
    /// <param name="customer">Data customer yang akan diperbarui</param>
    /// <returns>Status berhasil atau gagalnya update</returns>
    Task<bool> UpdateCustomerAsync(CustomerDto customer);

    /// <summary>Adds a new customer; true when the server stored it.</summary>
    Task<bool> AddCustomerAsync(CustomerDto customer);

    /// <summary>
    /// Memperbarui reward points dari customer
    /// </summary>
    /// <param name="customerId">ID customer yang akan diperbarui</param>
    /// <param name="rewardpoints">Poin reward customer</param>
    /// <returns>Status berhasil atau gagalnya update</returns>
    Task<bool> UpdateRewardPointsAsync(int customerId, decimal rewardpoints);

    /// <summary>
    /// Memperbarui catatan/notes customer dalam database
    /// </summary>
    /// <param name="customerId">ID customer yang akan diperbarui</param>
    /// <param name="notes">Catatan baru untuk customer</param>
    /// <returns>Status berhasil atau gagalnya update</returns>
    Task<bool> UpdateCustomerNotesAsync(int customerId, string? notes);
}
