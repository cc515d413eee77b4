/*
 * A product category with its id, name and the products in it.
 */
namespace Prinozo.DataModels.Dto
{
    public class CategoryDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is not null unless a caller sets it to null.
        /// </summary>
        public List<ProductDto> Products { get; set; } = new();
    }
}
