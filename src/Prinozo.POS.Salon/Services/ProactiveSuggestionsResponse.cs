/*
 * Wraps proactive suggestions in an untyped object list that starts empty.
 */
namespace Prinozo.POS.Salon.Services
{
    public class ProactiveSuggestionsResponse
    {
        public List<object> Suggestions
        {
            get; set;
        } = new();
    }
}
