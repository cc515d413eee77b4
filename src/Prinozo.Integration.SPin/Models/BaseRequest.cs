/*
 * Credential fields inherited by each request model, with their XML element names given
 * explicitly.
 */
using System.Xml.Serialization;

namespace Prinozo.Integration.SPin.Models
{
    public class BaseRequest
    {
        [XmlElement("RegisterId")]
        public string RegisterId { get; set; }

        [XmlElement("TPN")]
        public string TPN { get; set; }

        [XmlElement("AuthKey")]
        public string AuthKey { get; set; }
    }
}
