/*
 * Checks TransactionLogger's log file. Records of three kinds, written under one activity id, are
 * read back by GetLogList into separate lists, with cards newest first and each record tagged with
 * the activity id. The file text must contain neither JSON braces nor card digits. A logger made
 * without an activity id writes nothing and raises CONFIG_GENERAL_ERROR.
 */
using System.Collections.Generic;
using System.IO;
using bravador;
using Xunit;

namespace norlemex.Tests
{
    public class TransactionLoggerTests
    {
        private static readonly string logFile = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "bravador_transaction.log");

        [Fact]
        public void RecordsComeBackNewestFirstAndEncrypted()
        {
            File.Delete(logFile);
            TransactionLogger logger = new TransactionLogger("act-1");
            logger.WriteLog(new TransactionCard { approvalCode = "A1", cardNumber = "4111XXXXXXXX1111" });
            logger.WriteLog(new TransactionSettlement { batchNumber = "000007" });
            logger.WriteLog(new TransactionQR { qrRefID = "QR9" });
            logger.WriteLog(new TransactionCard { approvalCode = "A2" });

            logger.GetLogList();

            // A2 was written after A1, so newest first gives A2 then A1; the settlement and QR
            // records written between them stay out of cardList.
            Assert.Equal(new[] { "A2", "A1" }, logger.cardList.ConvertAll(c => c.approvalCode));
            Assert.Equal("000007", Assert.Single(logger.settlementList).batchNumber);
            Assert.Equal("QR9", Assert.Single(logger.qrList).qrRefID);
            Assert.All(logger.cardList, c => Assert.Equal("act-1", c.actID));
            Assert.Equal("act-1", logger.qrList[0].actID);
            string text = File.ReadAllText(logFile);
            // No brace and no card prefix in the file shows the records are not stored as readable
            // JSON.
            Assert.DoesNotContain("{", text);
            Assert.DoesNotContain("4111", text);
        }

        [Fact]
        public void LoggerWithoutActivityRefusesToWrite()
        {
            File.Delete(logFile);
            List<Util.GeneralMessage> events = new List<Util.GeneralMessage>();
            TransactionLogger logger = new TransactionLogger();
            logger.generalProgramEvent += events.Add;

            logger.WriteLog(new TransactionCard { approvalCode = "A1" });

            Assert.Equal(new[] { Util.GeneralMessage.CONFIG_GENERAL_ERROR }, events.ToArray());
            // FileInfo.Length throws when the file does not exist, so the logger must have created
            // the file yet left it empty.
            Assert.Equal(0, new FileInfo(logFile).Length);
        }
    }
}
