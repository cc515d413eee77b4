/*
 * Sales for one day: the order count and their grand total.
 */
namespace Prinozo.DataModels.Dto
{
    public class SaleAmountDailyDto
    {
        public DateTime Date { get; set; }
        public decimal GrandTotal { get; set; }
        public int OrderCount { get; set; }
    }
}
