/*
 * One gift card transaction: its amount, transaction and reference type, reference text and id,
 * time, and the cashier and register.
 */
namespace Prinozo.DataModels.Dto
{
    public class GiftCardTransactionDto
    {
        public decimal Amount { get; set; }
        public int CashierId { get; set; }
        public string CashierName { get; set; }
        public string GiftCardRefType { get; set; }
        public string GiftCardTransType { get; set; }
        public string Ref { get; set; }
        public int RefId { get; set; }
        public string RegisterName { get; set; }
        public DateTime Time { get; set; }
    }
}
