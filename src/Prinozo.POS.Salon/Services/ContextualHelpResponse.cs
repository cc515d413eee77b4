/*
 * Wraps contextual help entries in an untyped object list that starts empty.
 */
namespace Prinozo.POS.Salon.Services
{
    public class ContextualHelpResponse
    {
        public List<object> HelpItems
        {
            get; set;
        } = new();
    }
}
