/*
 * Generic envelope for an API result: a success flag, a message, an optional typed payload and a
 * list of error strings, each with an empty default.
 */
namespace Prinozo.POS.Salon.Services
{
    public class ApiResponse<T>
    {
        public bool Success
        {
            get; set;
        }

        public string Message
        {
            get; set;
        } = string.Empty;

        public T? Data
        {
            get; set;
        }

        public List<string> Errors
        {
            get; set;
        } = new();
    }
}
