/*
 * Holds the fields of one terminal reply as settable string properties: approval and reference
 * codes, card and merchant identifiers, batch data, and QR payment details with amounts in two
 * currencies.
 */
namespace bravador
{
    public class TerminalResponse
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
        /// Flags such as discountFlag, updateflag and isBatchEmpty are strings, as are both
        /// amounts, so their values and parsing rest entirely with the code that fills and reads
        /// them.
        /// </summary>
        public string discountFlag { get; set; }
        public string batchTotals { get; set; }
        public string nii { get; set; }
        public string qrIssuerType { get; set; }
        public string mpayMerchantID { get; set; }
        public string mpayTerminalID { get; set; }
        public string qrRefID { get; set; }
        public string qrUserID { get; set; }
        public string amountMYR { get; set; }
        public string amountRMB { get; set; }
        public string updateflag { get; set; }
        public string isBatchEmpty { get; set; }
        public string bankType { get; set; }
    }
}
