/*
 * Defines the string constants and data shapes for messages passed to and from the web side.
 * CommMessage is the envelope: a type, a paymentStatus and one Parameters object whose fields are
 * all strings. CommMessageEnum groups the codes under its own section comments, mixing
 * numeric-looking codes with word codes such as settlement and the QR actions.
 */
using System.Web;

namespace bravador
{
    public class CommMessageEnum
    {
        // NII
        public const string NII_NR = "visa-master";
        public const string NII_AMEX = "amex";
        public const string NII_MCCS = "mccs";
        public const string NII_UNIONPAY = "unionpay";
        // TRANSACTION CODES
        public const string TRANS_CODE_SALE_VOID_REFUND = "0200";
        /// <summary>
        /// Pre-authorization takes its own code while sharing type "00" with sale, so the code and
        /// type together tell the two apart.
        /// </summary>
        public const string TRANS_CODE_PREAUTH = "0100";
        public const string TRANS_CODE_SETTLEMENT = "settlement";
        // TRANSACTION TYPES
        public const string TRANS_TYPE_SALE_PERAUTH = "00";
        /// <summary>
        /// Refund and both voids share code "0200" with sale; only these type values distinguish
        /// them.
        /// </summary>
        public const string TRANS_TYPE_REFUND = "32";
        public const string TRANS_TYPE_VOID_SALE = "02";
        public const string TRANS_TYPE_VOID_REUND = "42";
        // TRANSACTION DETAILS
        public const string TRANS_CODE_QR_SALE = "qr-sale";
        public const string TRANS_CODE_QR_VOID = "qr-void";
        public const string TRANS_CODE_QR_REFUND = "qr-refund";
        // Ping Test
        public const string TRANS_CODE_PING = "ping-test";
        // Response Messages
        public const string RESP_MSG_APPROVE = "APPROVED";

        //TRANSACTION MESSAGE TYPE
        public const string REQ = "TXNREQ";
        public const string RESP = "TXNRESP";

        //TRANSACTION STATUS
        public const string STATUS_SUCCESS = "success";
        /// <summary>
        /// The value is "failure", not "failed", even though the constant name says FAILED.
        /// </summary>
        public const string STATUS_FAILED = "failure";
        public const string STATUS_CANCEL = "cancel";
    }
    /// <summary>
    /// Each message carries its whole payload in a single Parameters object rather than in separate
    /// request and response types.
    /// </summary>
    public class CommMessage
    {
        public string type { get; set; }
        public string paymentStatus { get; set; }
        public Parameters parameters { get; set; }
    }

    /// <summary>
    /// Every field is a string, including amounts, batch totals and dates, so any numeric parsing
    /// or formatting happens outside this class.
    /// </summary>
    public class Parameters
    {
        // PARAMETERS FROM WEB
        public string transactionType { get; set; }
        public string subType { get; set; }
        public string paymentMethod { get; set; }
        public string amount { get; set; }
        public string amountOther { get; set; }
        public string reference { get; set; }
        public string settlementScheme { get; set; }
        public string authCode { get; set; }
        public string traceNo { get; set; }

        // PARAMETERS TO WEB
        public string responseCode { get; set; }
        /// <summary>
        /// Card and QR reply fields sit side by side in this one class; nothing here enforces which
        /// of them are filled for a given payment method.
        /// </summary>
        public string responseMessage { get; set; }
        public string merchantInfo { get; set; }
        public string MID { get; set; }
        public string TID { get; set; }
        public string bankMid { get; set; }
        public string bankTid { get; set; }
        public string maskedCardNo { get; set; }
        public string cardExpiryDate { get; set; }
        public string saleDateTime { get; set; }
        public string batchNo { get; set; }
        public string batchTotal { get; set; }
        public string ac { get; set; }
        public string aid { get; set; }
        public string app { get; set; }
        public string rrn { get; set; }
        public string cardName { get; set; }
        public string tvr { get; set; }
        public string appLabel { get; set; }
        public string mTrxId { get; set; }
        public string qrType { get; set; }
        public string qrTranID { get; set; }
        public string qrCNYAmount { get; set; }
        public string qrBuyerID { get; set; }

    }
}
