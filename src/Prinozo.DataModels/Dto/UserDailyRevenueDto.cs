/*
 * One user's totals for a single day: service count and revenue, tips, commission, cash and check
 * pay, and the overall revenue.
 */
namespace Prinozo.DataModels.Dto
{
    public class UserDailyRevenueDto
    {
        public DateTime Date { get; set; }
        public int ServiceCount { get; set; }
        public decimal ServiceRevenue { get; set; }
        public decimal Tips { get; set; }
        public decimal Commission { get; set; }
        public decimal CashPay { get; set; }
        public decimal CheckPay { get; set; }
        public decimal TotalRevenue { get; set; }
    }
}
