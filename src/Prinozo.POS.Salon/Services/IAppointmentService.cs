using Prinozo.DataModels.Dto;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Interface for appointment management operations
/// </summary>
public interface IAppointmentService
{
    /// <summary>
    /// Gets appointments by specific date with cache-first approach
    /// </summary>
    /// <param name="date">Date to retrieve appointments for</param>
    /// <returns>List of appointments for the specified date</returns>
    Task<List<AppointmentDto>> GetAppointmentsByDateAsync(DateTime date);

    /// <summary>
    /// Gets appointments for a date range with cache-first approach
    /// </summary>
    /// <param name="startDate">Start date of the range</param>
    /// <param name="endDate">End date of the range</param>
    /// <returns>List of appointments for the specified date range</returns>
    Task<List<AppointmentDto>> GetAppointmentsByDateRangeAsync(DateTime startDate, DateTime endDate);

    /// <summary>
    /// Gets a specific appointment by ID with caching
    /// </summary>
    /// <param name="id">Appointment ID</param>
    /// <returns>Appointment details or null if not found</returns>
    Task<AppointmentDto?> GetAppointmentByIdAsync(int id);

    /// <summary>
    /// Creates a new appointment and invalidates relevant cache
    /// </summary>
    /// <param name="appointmentDto">Appointment data to create</param>
    /// <returns>Created appointment with generated ID</returns>
    Task<AppointmentDto> AddAppointmentAsync(AppointmentDto appointmentDto);

    /// <summary>
    /// Updates an existing appointment and invalidates relevant cache
    /// </summary>
    /// <param name="id">Appointment ID to update</param>
    /// <param name="appointmentDto">Updated appointment data</param>
    /// <returns>Updated appointment</returns>
    Task<AppointmentDto> UpdateAppointmentAsync(int id, AppointmentDto appointmentDto);

    /// <summary>
    /// Deletes an appointment and invalidates relevant cache
    /// </summary>
    /// <param name="id">Appointment ID to delete</param>
    Task DeleteAppointmentAsync(int id);

    /// <summary>
    /// Gets list of available staff members with caching
    /// </summary>
    /// <returns>List of staff members</returns>
    Task<List<StaffDto>> GetStaffMembersAsync();

    /// <summary>
    /// Updates appointment status (Scheduled, Confirmed, Completed, Cancelled, NoShow)
    /// </summary>
    /// <param name="appointmentId">Appointment ID to update</param>
    /// <param name="status">New status</param>
    /// <returns>True if update successful</returns>
    Task<bool> UpdateAppointmentStatusAsync(int appointmentId, string status);

    /// <summary>
    /// Manually invalidates cache for a specific date
    /// </summary>
    /// <param name="date">Date to invalidate cache for</param>
    Task InvalidateAppointmentCacheAsync(DateTime date);

    /// <summary>
    /// Manually invalidates cache for a specific appointment
    /// </summary>
    /// <param name="appointment">Appointment to invalidate cache for</param>
    Task InvalidateAppointmentCacheAsync(AppointmentDto appointment);

    /// <summary>
    /// Manually invalidates staff cache
    /// </summary>
    Task InvalidateStaffCacheAsync();
}
