/*
 * Shapes a backup payload: a store ID and version string plus lists of activity, card, settlement
 * and QR records, with BackupResponse carrying a returned code and message.
 */
using System.Collections.Generic;

namespace bravador
{
    internal class BackupResponse
    {
        public string resp_code { get; set; }
        public string resp_msg { get; set; }
    }

    internal class BackupObject
    {
        public string storeid { get; set; }
        public string version { get; set; }
        public List<ActivityLog> activity { get; set; }
        public List<TransactionCard> card { get; set; }
        public List<TransactionSettlement> settlement { get; set; }
        public List<TransactionQR> qr { get; set; }
    }
}
