/*
 * Declares async shift operations over DTOs: sign-in and sign-out, shift lookups by date or active
 * state, and per-staff hour totals for a date range.
 */
using Prinozo.DataModels.Dto;

namespace Prinozo.POS.Salon.Services
{
    public interface IShiftService
    {
        Task<Dictionary<string, double>> GetStaffShiftHoursAsync(DateTime startDate, DateTime endDate);
        Task<List<ShiftDto>> GetShiftsByDateAsync(DateTime date);
        Task<ShiftDto> SignInAsync(SignInRequestDto request);
        /// <summary>
        /// Unlike sign-in, sign-out takes the user id as its own argument, apart from the request.
        /// </summary>
        Task<ShiftDto> SignOutAsync(int userId, SignOutRequestDto request);
        Task<List<UserDto>> GetAvailableUsersAsync();
        Task<IEnumerable<ShiftDto>> GetActiveShiftsAsync();
    }
}
