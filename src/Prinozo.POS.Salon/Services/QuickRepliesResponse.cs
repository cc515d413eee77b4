/*
 * Wraps quick replies in an untyped object list that starts empty.
 */
namespace Prinozo.POS.Salon.Services
{
    public class QuickRepliesResponse
    {
        public List<object> QuickReplies
        {
            get; set;
        } = new();
    }
}
