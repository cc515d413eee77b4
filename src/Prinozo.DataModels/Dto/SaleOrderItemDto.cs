/*
 * One line of a sale order: product, technician, quantity, price, discount, tax, subtotal and tip.
 */
namespace Prinozo.DataModels.Dto
{
    public class SaleOrderItemDto
    {
        public string ProductName { get; set; }
        public string TechUserName { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal Discount { get; set; }
        public decimal SaleTax { get; set; }
        public decimal Subtotal { get; set; }
        public decimal Tip { get; set; }
    }
}
