/*
 * One payment on a sale order, linked by SaleOrderId and OrderNumber, with card and authorization
 * details, amounts, tip, notes and the payment's raw JSON text.
 */
namespace Prinozo.DataModels.Dto
{
    public class PaymentDto
    {
        public string AuthCode { get; set; }
        public decimal AuthorizedAmount { get; set; }
        public decimal BaseAmount { get; set; }
        public string CardType { get; set; }
        public string GiftCardAccount { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// Kept as a string, so leading zeros such as "0042" survive.
        /// </summary>
        public string Last4Digits { get; set; }
        public string Notes { get; set; }
        public string OrderNumber { get; set; }
        public string PaymentJson { get; set; }
        public string PaymentMethod { get; set; }
        public string PaymentType { get; set; }
        public int SaleOrderId { get; set; }
        public DateTime Time { get; set; }
        public decimal Tip { get; set; }
        public string TransNum { get; set; }
    }
}
