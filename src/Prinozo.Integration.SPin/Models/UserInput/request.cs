/*
 * Request carrying credentials and a UserInput text, which the constructor leaves for the caller
 * to fill.
 */
using System.Xml.Serialization;

namespace Prinozo.Integration.SPin.Models.UserInput
{
    public class request : BaseRequest
    {
        public request() { }

        public request(string authKey, string registerId)
        {
            AuthKey = authKey;
            RegisterId = registerId;
        }
        public string UserInput { get; set; }
    }
}
