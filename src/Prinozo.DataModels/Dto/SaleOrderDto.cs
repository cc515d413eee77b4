/*
 * A sale order with customer, totals, tips, paid state, status, and its payments and line items.
 */
namespace Prinozo.DataModels.Dto
{
    public class SaleOrderDto
    {
        public decimal BalanceDue { get; set; }
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public decimal GrandTotal { get; set; }
        public int Id { get; set; }
        public string OrderNumber { get; set; }
        public bool Paid { get; set; }
        /// <summary>
        /// Payments and SaleOrderItems have no initializer, so they stay null unless set.
        /// </summary>
        public List<PaymentDto> Payments { get; set; }
        public List<SaleOrderItemDto> SaleOrderItems { get; set; }
        public string Status { get; set; }
        public decimal Subtotal { get; set; }
        public DateTime Time { get; set; }
        public decimal Tips { get; set; }
    }
}
