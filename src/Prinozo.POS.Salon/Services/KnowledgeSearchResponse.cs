/*
 * Wraps knowledge search results in an untyped article list that starts empty.
 */
namespace Prinozo.POS.Salon.Services
{
    public class KnowledgeSearchResponse
    {
        public List<object> Articles
        {
            get; set;
        } = new();
    }
}
