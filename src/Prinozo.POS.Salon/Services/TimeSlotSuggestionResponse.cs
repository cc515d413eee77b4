/*
 * Wraps suggested time slots as strings in a list that starts empty.
 */
namespace Prinozo.POS.Salon.Services
{
    public class TimeSlotSuggestionResponse
    {
        public List<string> SuggestedTimeSlots
        {
            get; set;
        } = new();
    }
}
