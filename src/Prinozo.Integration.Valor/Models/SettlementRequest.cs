/*
 * Builds a batch settlement request that carries only fixed codes, with no amount or transaction
 * number.
 */
namespace Prinozo.Integration.Valor.Models
{
    public class SettlementRequest : ValorRequest
    {
        public SettlementRequest()
        {
            TRAN_MODE = "0";
            TRAN_CODE = "9";
            SETTLE_CONFIRMATION = "1";
            PAPER_RECEIPT = "2";
        }
    }
}
