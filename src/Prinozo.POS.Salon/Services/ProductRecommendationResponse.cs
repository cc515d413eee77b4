/*
 * Wraps recommended products as plain strings in a list that starts empty.
 */
namespace Prinozo.POS.Salon.Services
{
    public class ProductRecommendationResponse
    {
        public List<string> RecommendedProducts
        {
            get; set;
        } = new();
    }
}
