/*
 * Builds a sale request with amount, tip and invoice number. The invoice number is sent both as
 * INVOICENUMBER and as the value of the first labelled extra-data pair.
 */
namespace Prinozo.Integration.Valor.Models
{
    public class SaleRequest : ValorRequest
    {
        public SaleRequest(decimal amount, decimal tipAmount, string invoiceNumber, string serialNumber)
        {
            TRAN_MODE = "1";
            TRAN_CODE = "1"; // Sale transaction
            TIP_ENTRY = "1";
            TIP_EDITABLE = "1";
            SIGNATURE = "1";
            PAPER_RECEIPT = "2";
            // Each amount is multiplied by 100 and truncated toward zero, so 10.257 gives "1025".
            // A value outside the int range throws OverflowException.
            AMOUNT = ((int)(amount * 100)).ToString();
            TIP_AMOUNT = ((int)(tipAmount * 100)).ToString();
            INVOICENUMBER = invoiceNumber;
            VAS_LABEL1 = "Invoice Number";
            VAS_DATA1 = invoiceNumber;
        }
    }
}
