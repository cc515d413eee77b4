/*
 * Request body for sale, void and refund calls. The full constructor fills credentials and
 * transaction type and formats each amount as a two-decimal string with a dot, whatever the host
 * culture.
 */
namespace Prinozo.Integration.SPin.Models.Sale
{
    public class request : BaseRequest
    {
        public request() { }


        public request(string authKey, string registerId, string refId, decimal amount, decimal tip = 0.00m, decimal cashback = 0.00m, string transType = "Sale", string paymentType = "Credit", string print = "No")
        {
            AuthKey = authKey;
            RegisterId = registerId;
            PaymentType = paymentType;
            TransType = transType;
            // A refId with no hyphen gets "-" plus the current second (0–59) appended: "1001" at
            // 12:00:37 becomes "1001-37". A refId that already contains a hyphen is sent
            // unchanged.
            RefId = refId.Contains("-") ? refId : refId + "-" + DateTime.Now.Second.ToString();
            PrintReceipt = print;
            // Decimals become fixed two-place strings: 3m gives "3.00" and 12.5m gives "12.50".
            Amount = amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            Tip = tip.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            CashbackAmount = cashback.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        public string MerchantId { get; set; }
        public string PaymentType { get; set; }
        public string TransType { get; set; }
        public string Amount { get; set; }
        public string Tip { get; set; }
        public string CashbackAmount { get; set; }
        public string CustomFee { get; set; }
        public string TicketNum { get; set; }
        public string RefId { get; set; }
        /// <summary>
        /// "Both" applies only with the parameterless constructor; the full constructor overwrites
        /// it with its print argument, which defaults to "No".
        /// </summary>
        public string PrintReceipt { get; set; } = "Both";
        public string SigCapture { get; set; }
        public string Cust1 { get; set; }
        public string Cust2 { get; set; }
        public string Cust3 { get; set; }
        public int Alert { get; set; }
        public string PerformedBy { get; set; }
    }
}
