using System.Web;

namespace bravador
{
    /// <summary>
    /// Stores one settlement as a record that TransactionLogger stamps with its activity ID, tags
    /// with [SETTLEMENT], serializes to JSON and appends to its log file.
    /// </summary>
    public class TransactionSettlement
    {
        public string actID { get; set; }
        public string storeID { get; set; }
        public string responseMessage { get; set; }
        public string merchantInfo { get; set; }
        public string bankTerminalID { get; set; }
        public string bankMerchantID { get; set; }
        public string batchNumber { get; set; }
        public string transactionDate { get; set; }
        public string transactionTime { get; set; }
        public string batchTotals { get; set; }
        public string nii { get; set; }
    }
}
