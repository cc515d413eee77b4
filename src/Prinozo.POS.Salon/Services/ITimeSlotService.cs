/*
 * Declares time-slot lookup and availability checks for a date, optional staff member and
 * duration, plus business hours as a time-of-day pair.
 */
using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services
{
    public interface ITimeSlotService
    {
        /// <summary>
        /// When omitted, startTime and endTime default to TimeSpan.Zero.
        /// </summary>
        Task<List<TimeSlotItem>> GetAvailableTimeSlotsAsync(
            DateTime date,
            int? staffId,
            TimeSpan duration,
            TimeSpan startTime = default,
            TimeSpan endTime = default);

        Task<bool> IsTimeSlotAvailableAsync(
            DateTime startTime,
            TimeSpan duration,
            int? staffId);

        Task<(TimeSpan Start, TimeSpan End)> GetBusinessHoursAsync();
    }
}
