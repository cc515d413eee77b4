/*
 * Builds a return request for an amount, which is sent as whole cents with the fraction cut off,
 * so 4.999 becomes "499".
 */
namespace Prinozo.Integration.Valor.Models
{
    public class ReturnRequest : ValorRequest
    {
        public ReturnRequest(decimal amount)
        {
            TRAN_MODE = "1";
            TRAN_CODE = "5";
            SIGNATURE = "1";
            PAPER_RECEIPT = "2";
            AMOUNT = ((int)(amount * 100)).ToString();
        }
    }
}
