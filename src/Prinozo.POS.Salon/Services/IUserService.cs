/*
 * Declares staff queries: all staff, active staff only, revenue per user over a date range, and
 * one user's daily revenue over a range.
 */
using Prinozo.DataModels.Dto;

namespace Prinozo.POS.Salon.Services
{
    public interface IUserService
    {
        Task<IEnumerable<UserDto>> GetAllStaffAsync();
        Task<IEnumerable<UserDto>> GetAllActiveStaffAsync();
        Task<IEnumerable<UserRevenueDto>> GetUserRevenueAsync(DateTime startDate, DateTime endDate);
        Task<IEnumerable<UserDailyRevenueDto>> GetUserDailyRevenueAsync(int userId, DateTime startDate, DateTime endDate);
    }
}
