/*
 * A gift card's number, its current balance and its id.
 */
namespace Prinozo.DataModels.Dto
{
    public class GiftCardDto
    {
        public string CardNumber { get; set; }
        public decimal CurrentBalance { get; set; }
        public int Id { get; set; }
    }
}
