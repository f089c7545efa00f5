/*
 * Carries the input for one transaction request as settable properties: store, type, amounts,
 * identifiers, WiFi endpoint and QR data.
 */
namespace bravador
{
    public class MasterTran
    {
        public string storeID { get; set; }
        public string tranType { get; set; }
        /// <summary>
        /// Amounts and the isDiscounted flag are strings like every other field, so formatting and
        /// parsing rest with the code that fills and reads them.
        /// </summary>
        public string amount { get; set; }
        public string discountAmount { get; set; }
        public string isDiscounted { get; set; }
        public string tips { get; set; }
        public string uniqueTranNumber { get; set; }
        public string invoiceNumber { get; set; }
        public string niiName { get; set; }
        public string wifiIP { get; set; }
        public string wifiPort { get; set; }
        public string qrScheme { get; set; }
        public string qrContent { get; set; }
        public string traceNumber { get; set; }
    }
}
