/*
 * Stores one card transaction as a record that TransactionLogger stamps with its activity ID,
 * serializes to JSON and writes as a log line.
 */
using System.Web;

namespace bravador
{
    public class TransactionCard
    {
        /// <summary>
        /// Overwritten by TransactionLogger.WriteLog with the logger's own ID, so any value set
        /// beforehand is lost.
        /// </summary>
        public string actID { get; set; }
        public string storeID { get; set; }
        public string tranType { get; set; }
        public string responseMessage { get; set; }
        public string approvalCode { get; set; }
        /// <summary>
        /// Held as text, so no numeric check or rounding happens at this level.
        /// </summary>
        public string amount { get; set; }
        public string transUniqueID { get; set; }
        public string invoiceNumber { get; set; }
        public string merchantInfo { get; set; }
        public string bankTerminalID { get; set; }
        public string bankMerchantID { get; set; }
        public string cardIssuerName { get; set; }
        public string cardNumber { get; set; }
        public string expiryDate { get; set; }
        public string batchNumber { get; set; }
        public string transactionDate { get; set; }
        /// <summary>
        /// Property names are the JSON keys in the log, so renaming one means values in older lines
        /// under the old name are no longer filled on reading.
        /// </summary>
        public string transactionTime { get; set; }
        public string retrievalReferenceNumber { get; set; }
        public string cardIssuerID { get; set; }
        public string cardHolderName { get; set; }
        public string AID { get; set; }
        public string APP { get; set; }
        public string TC { get; set; }
        public string terminalVerificationResult { get; set; }
        public string isDiscounted { get; set; }
    }
}
