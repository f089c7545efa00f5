/*
 * Stores one QR transaction as a record that TransactionLogger stamps with its activity ID, tags
 * with [QR], serializes to JSON and appends to its log file.
 */
using System.Web;

namespace bravador
{
    public class TransactionQR
    {
        public string actID { get; set; }
        public string storeID { get; set; }
        public string tranType { get; set; }
        public string responseMessage { get; set; }
        public string qrIssuerType { get; set; }
        /// <summary>
        /// Property names double as JSON keys in the log, so renaming one stops older lines from
        /// filling it.
        /// </summary>
        public string transUniqueID { get; set; }
        public string bankTerminalID { get; set; }
        public string bankMerchantID { get; set; }
        public string mpayMerchantID { get; set; }
        public string mpayTerminalID { get; set; }
        public string transactionDate { get; set; }
        public string transactionTime { get; set; }
        public string traceNumber { get; set; }
        public string qrRefID { get; set; }
        public string qrUserID { get; set; }
        public string authNo { get; set; }
        public string amountMYR { get; set; }
        public string amountRMB { get; set; }
    }
}
