/*
 * A user's working hours, commission rate and total payout.
 */
namespace Prinozo.DataModels.Dto
{
    public class UserRevenueDto
    {
        /// <summary>
        /// CommissionRate and TotalWorkingHours are double, while TotalPayout is decimal.
        /// </summary>
        public double CommissionRate { get; set; }
        public string UserName { get; set; }
        public decimal TotalPayout { get; set; }
        public double TotalWorkingHours { get; set; }
    }
}
