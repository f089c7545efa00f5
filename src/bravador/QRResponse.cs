/*
 * Carries the fields of a QR payment result as strings. TransactionQR repeats all thirteen of
 * these properties under the same names and adds actID, storeID, tranType, responseMessage and
 * transUniqueID.
 */
namespace bravador
{
    public class QRResponse
    {
        public string qrIssuerType { get; set; }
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
