/*
 * Builds a void request for a transaction number given as text.
 */
namespace Prinozo.Integration.Valor.Models
{
    public class VoidRequest : ValorRequest
    {
        private int _transactionNumber;

        public VoidRequest(string transactionNumber)
        {
            // If parsing fails, the field stays zero and TRAN_NO becomes "0". A valid number loses
            // its leading zeros, so "0042" becomes "42".
            int.TryParse(transactionNumber, out _transactionNumber);
            TRAN_MODE = "0";
            TRAN_CODE = "2";
            TRAN_NO = _transactionNumber.ToString();
            VOID_CONFIRMATION = "1";
            PAPER_RECEIPT = "2";
            MOBILE_ENTRY = "0";
        }
    }
}
