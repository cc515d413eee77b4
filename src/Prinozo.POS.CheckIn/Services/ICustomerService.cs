/*
 * Declares the customer backend the kiosk talks to: phone lookups and appointment checks, posting,
 * listing and updating sign-ins, paged customer reports, and edits to a customer record. Lookups
 * by phone pair a found flag with the data.
 */
using Prinozo.DataModels.Dto;

namespace Prinozo.POS.CheckIn.Services;

public interface ICustomerService
{
    Task<(bool Exists, CustomerDto? Customer)> CheckCustomerExistsByPhoneAsync(string phone);
    Task<(bool HasAppointment, List<AppointmentDto> Appointments)> CheckAppointmentByPhoneAndDateAsync(string phone, DateTime date);
    /// <summary>
    /// SignInFlow treats a false Success or a null Result as failure, and shows Result.Status as
    /// the reason when it is not blank.
    /// </summary>
    Task<(bool Success, CustomerSignInDto? Result, bool HasAppointment)> SignInCustomerAsync(CustomerSignInDto signInDto);
    Task<List<CustomerSignInDto>> GetSignInsByDateAsync(DateTime date);
    Task<List<CustomerSignInDto>> GetSignInsByStatusAndDateAsync(string status, DateTime date);
    Task<CustomerSignInDto?> UpdateSignInStatusAsync(int signInId, string status);
    /// <summary>
    /// Paging defaults to the first page of 20 rows.
    /// </summary>
    Task<PagedResult<CustomerReportDto>> GetCustomerReportByDateRangeAsync(DateTime startDate, DateTime endDate, int page = 1, int pageSize = 20);
    Task<PagedResult<CustomerReportDto>> GetAllCustomerReportAsync(int page = 1, int pageSize = 20, string sortBy = "FullName", bool sortAscending = true, string searchText = "");
    /// <summary>
    /// Defaults sort by DaysSinceLastVisit, descending, over a 30-day period.
    /// </summary>
    Task<PagedResult<CustomerReportDto>> GetNonVisitCustomerReportAsync(int periodInDays = 30, int page = 1, int pageSize = 20, string sortBy = "DaysSinceLastVisit", bool sortAscending = false);
    Task<List<CustomerDto>> SearchCustomersByPhoneAsync(string phoneNumberPart);
    Task<CustomerDto?> GetCustomerByIdAsync(int customerId);
    Task<bool> UpdateCustomerAsync(CustomerDto customer);
    Task<bool> UpdateRewardPointsAsync(int customerId, decimal points);
    Task<bool> UpdateCustomerNotesAsync(int customerId, string notes);
    Task<CustomerDto?> CreateCustomerAsync(CustomerDto customer);
}
