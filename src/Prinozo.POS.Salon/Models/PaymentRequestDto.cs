/*
 * Payment request for one order: its items, the base, tip and total amounts, and the order and
 * reference numbers.
 */
namespace Prinozo.POS.Salon.Models;

public class PaymentRequestDto
{
    public decimal BaseAmount { get; set; }
    public int OrderId { get; set; }
    public string OrderNumber { get; set; }
    public string ReferenceNumber { get; set; }
    public List<SaleOrderItemDto> SaleOrderItems { get; set; }
    public decimal TipAmount { get; set; }
    public decimal TotalAmount { get; set; }
}
