/*
 * Builds a tip adjustment for an earlier transaction, identified by its number.
 */
namespace Prinozo.Integration.Valor.Models
{
    public class TipAdjustRequest : ValorRequest
    {
        public TipAdjustRequest(decimal tipAmount, string transactionNumber)
        {
            TRAN_MODE = "0";
            TRAN_CODE = "20"; // Tip adjust code
            // The number is copied as given, whereas VoidRequest passes it through an int first.
            TRAN_NO = transactionNumber;
            TIP_CONFIRMATION = "0";
            AMT_CONFIRM = "0";
            WARNING_CONFIRM = "1";
            PAPER_RECEIPT = "3";
            // The tip becomes whole cents truncated, so 2.505 gives "250".
            TIP_AMOUNT = ((int)(tipAmount * 100)).ToString();
        }
    }
}
