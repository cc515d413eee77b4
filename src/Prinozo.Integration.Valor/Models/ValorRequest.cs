/*
 * Base for every terminal request. Subclasses fill these properties in their constructors, and
 * ValorApi serialises the object to JSON with the property names as keys. Every value is a string,
 * amounts included as whole-cent digits. Properties left null are left out of the JSON, so only
 * the fields a request sets reach the terminal.
 */
namespace Prinozo.Integration.Valor.Models
{
    public class ValorRequest
    {
        public string TRAN_MODE { get; set; }
        public string TRAN_CODE { get; set; }
        public string TRAN_NO { get; set; }
        public string INVOICENUMBER { get; set; }
        public string VAS_LABEL1 { get; set; }
        public string VAS_DATA1 { get; set; }
        public string VAS_LABEL2 { get; set; }
        public string VAS_DATA2 { get; set; }
        public string AMOUNT { get; set; }
        public string CASHBACK_AMOUNT { get; set; }
        public string TIP_AMOUNT { get; set; }
        public string TIP_ENTRY { get; set; }
        public string TIP_EDITABLE { get; set; }
        public string PAPER_RECEIPT { get; set; }
        public string VOID_CONFIRMATION { get; set; }
        public string TIP_CONFIRMATION { get; set; }
        public string SETTLE_CONFIRMATION { get; set; }
        public string TICKET_CONFIRMATION { get; set; }
        public string WARNING_CONFIRM { get; set; }
        public string AMT_CONFIRM { get; set; }
        public string SIGNATURE { get; set; }
        public string SERIAL_NO { get; set; }
        public string MOBILE_ENTRY { get; set; }
    }
}
