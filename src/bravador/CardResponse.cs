/*
 * Carries the fields of a card payment result, all as strings. TransactionCard repeats every one
 * of these properties under the same names and adds actID, storeID, tranType, responseMessage,
 * amount and transUniqueID.
 */
namespace bravador
{
    public class CardResponse
    {
        public string approvalCode { get; set; }
        public string invoiceNumber { get; set; }
        public string merchantInfo { get; set; }
        public string bankTerminalID { get; set; }
        public string bankMerchantID { get; set; }
        public string cardIssuerName { get; set; }
        public string cardNumber { get; set; }
        public string expiryDate { get; set; }
        public string batchNumber { get; set; }
        public string transactionDate { get; set; }
        public string transactionTime { get; set; }
        public string retrievalReferenceNumber { get; set; }
        public string cardIssuerID { get; set; }
        public string cardHolderName { get; set; }
        public string AID { get; set; }
        public string APP { get; set; }
        public string TC { get; set; }
        public string terminalVerificationResult { get; set; }
        /// <summary>
        /// Kept as a string like every other field, not a bool, so readers compare text values.
        /// </summary>
        public string isDiscounted { get; set; }
    }
}
