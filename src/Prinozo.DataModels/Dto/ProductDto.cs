/*
 * A sellable service or product: category link, active and deleted flags, details, duration and
 * price.
 */
namespace Prinozo.DataModels.Dto
{
    public class ProductDto
    {
        public int Id { get; set; }
        public int CategoryId { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
        public string Details { get; set; }
        /// <summary>
        /// A TimeSpan, so the length of the service is held as a span, not as minutes.
        /// </summary>
        public TimeSpan Duration { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
    }
}
