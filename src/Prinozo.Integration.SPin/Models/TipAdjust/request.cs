/*
 * Request body for adjusting the tip on an earlier transaction, found by TransNum, RefId and card
 * last four digits.
 */
namespace Prinozo.Integration.SPin.Models.TipAdjust
{
    public class request : BaseRequest
    {
        public request() { }

        /// <summary>
        /// Unlike the sale constructor, refId is stored as given with no suffix, and MerchantId and
        /// TicketNum are left null.
        /// </summary>
        public request(string authKey, string registerId, string transNum, string refId, decimal amount, decimal tip, string acntLast4, string transType = "TipAdjust")
        {
            AuthKey = authKey;
            RegisterId = registerId;
            TransType = transType;
            RefId = refId;
            TransNum = transNum;
            // Amount and tip are formatted with invariant culture to two places, so 4m is sent as
            // "4.00".
            Amount = amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            Tip = tip.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            AcntLast4 = acntLast4;
        }

        public string MerchantId { get; set; }
        public string TransType { get; set; }
        public string Amount { get; set; }
        public string Tip { get; set; }
        public string TransNum { get; set; }
        public string TicketNum { get; set; }
        public string AcntLast4 { get; set; }
        public string RefId { get; set; }
    }
}
