/*
 * Request body shared by the status, report, settlement, print and user-input calls, with one
 * constructor per use; each constructor sets only the fields that use needs and leaves the rest
 * null.
 */
namespace Prinozo.Integration.SPin.Models.Status
{
    public class request : BaseRequest
    {
        public request() { }

        /// <summary>
        /// Lookup form that identifies an earlier transaction by refId together with its payment
        /// and transaction type.
        /// </summary>
        public request(string authKey, string registerId, string paymentType, string transType, string refId)
        {
            AuthKey = authKey;
            RegisterId = registerId;
            PaymentType = paymentType;
            TransType = transType;
            RefId = refId;
        }

        public request(string authKey, string registerId, string transType, string reportType)
        {
            AuthKey = authKey;
            RegisterId = registerId;
            TransType = transType;
            // A reportType of exactly "Close" goes into Param and returns early, so ReportType
            // stays null; any other value is stored in ReportType with Param left null.
            if (reportType == "Close")
            {
                Param = "Close";
                return;
            }
            ReportType = reportType;
        }

        /// <summary>
        /// The three-string overload sets only the printer field; a call with four strings selects
        /// the report form instead.
        /// </summary>
        public request(string authKey, string registerId, string printerParam)
        {
            AuthKey = authKey;
            RegisterId = registerId;
            printer = printerParam;
        }

        public request(string authKey, string registerId)
        {
            AuthKey = authKey;
            RegisterId = registerId;
        }

        public string PaymentType { get; set; }
        public string TransType { get; set; }
        public string ReportType { get; set; }
        public string Param { get; set; }
        public string printer { get; set; }
        public string RefId { get; set; }
        public string UserChoice { get; set; }

    }
}
