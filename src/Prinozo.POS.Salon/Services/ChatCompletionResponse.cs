/*
 * Chat completion result: the reply text, empty by default, plus a service-availability flag.
 */
namespace Prinozo.POS.Salon.Services
{
    public class ChatCompletionResponse
    {
        public bool IsServiceAvailable
        {
            get; set;
        }

        public string Content
        {
            get; set;
        } = string.Empty;
    }
}
