/*
 * A user's shift with its duration, the services done, revenue and tip totals, and the commission
 * rate and amount.
 */
namespace Prinozo.DataModels.Dto
{
    public class ShiftReportDto
    {
        public ShiftDto Shift { get; set; }
        public UserDto User { get; set; }
        public TimeSpan ShiftDuration { get; set; }
        /// <summary>
        /// Starts as an empty list, so a report with no services still has a usable collection.
        /// </summary>
        public List<ShiftServiceDto> Services { get; set; } = new();
        public decimal TotalServiceRevenue { get; set; }
        public decimal TotalTips { get; set; }
        public decimal CommissionRate { get; set; }
        public decimal TotalCommission { get; set; }

        /// <summary>One service done during the shift.</summary>
        public class ShiftServiceDto
        {
            public string OrderNumber { get; set; }
            public string ServiceName { get; set; }
            public decimal Price { get; set; }
            public int Quantity { get; set; }
            public decimal Tip { get; set; }
            public DateTime Time { get; set; }
        }
    }
}
