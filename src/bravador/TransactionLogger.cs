/*
 * Keeps an append-only file of card, settlement and QR records beside the application. Each
 * WriteLog call stamps the record with the logger's activity ID, prefixes a type tag, serializes
 * it to JSON, encrypts the whole string and appends it as one line. GetLogList reads every line
 * back, decrypts it and sorts it by tag into the three public lists, newest first. File read and
 * write failures are reported through generalProgramEvent instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace bravador
{
    class TransactionLogger
    {
        public delegate void GeneralProgramEventHandler(Util.GeneralMessage generalMessage);
        /// <summary>
        /// Raised without a null check, so a handler must be subscribed before any failure path
        /// runs.
        /// </summary>
        public event GeneralProgramEventHandler generalProgramEvent;

        /// <summary>
        /// Tags are added before encryption, so a line must be decrypted before its tag can be
        /// tested; GetLogList strips each tag by its length, for example 6 characters for [CARD].
        /// </summary>
        public const string CARD_HEADER = "[CARD]";
        public const string SETTLEMENT_HEADER = "[SETTLEMENT]";
        public const string QR_HEADER = "[QR]";

        /// <summary>
        /// Filled only by GetLogList, which clears them first, so each call replaces earlier
        /// results rather than adding to them.
        /// </summary>
        public List<TransactionCard> cardList = new List<TransactionCard>();
        public List<TransactionSettlement> settlementList = new List<TransactionSettlement>();
        public List<TransactionQR> qrList = new List<TransactionQR>();

        string filePath;
        string actID;

        /// <summary>
        /// Without an activity ID this instance can still read the log, but every WriteLog call on
        /// it reports an error and writes nothing.
        /// </summary>
        public TransactionLogger()
        {
            filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bravador_transaction.log");
            if (!isFileExist())
            {
                // Close releases the handle that File.Create returns, so later appends and reads
                // can open the file.
                File.Create(filePath).Close();
            }
        }
        
        public TransactionLogger(string actID)
        {
            filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bravador_transaction.log");
            if (!isFileExist())
            {
                File.Create(filePath).Close();
            }
            this.actID = actID;
        }

        private Boolean isFileExist()
        {
            return File.Exists(filePath);
        }

        private string[] ReadFile()
        {
            string[] lines = null;
            try
            {
                lines = File.ReadAllLines(filePath);
            }
            catch (Exception ex)
            {
                Util.WriteDebug(ex.Message);
                Util.WriteDebug(ex.StackTrace);
                generalProgramEvent(Util.GeneralMessage.CONFIG_GENERAL_ERROR);
            }
            // Null here tells GetLogList the read failed, which then leaves all three lists empty.
            return lines;
        }

        private void WriteFile(string data)
        {
            try
            {
                // The true argument opens in append mode, so earlier records are kept and each
                // call writes data followed by a line break.
                StreamWriter file = new StreamWriter(filePath, true);
                file.WriteLine(data);
                file.Close();
            }
            catch (Exception ex)
            {
                Util.WriteDebug(ex.Message);
                Util.WriteDebug(ex.StackTrace);
                generalProgramEvent(Util.GeneralMessage.CONFIG_GENERAL_ERROR);
            }
        }

        public void WriteLog(TransactionCard log)
        {
            if (actID == null)
            {
                generalProgramEvent(Util.GeneralMessage.CONFIG_GENERAL_ERROR);
                return;
            }

            // Sets the field on the caller's own object, so the change is visible to the caller
            // after the call.
            log.actID = actID;
            WriteFile(Util.EncryptString(CARD_HEADER + new JavaScriptSerializer().Serialize(log)));
        }

        public void WriteLog(TransactionSettlement log)
        {
            if (actID == null)
            {
                generalProgramEvent(Util.GeneralMessage.CONFIG_GENERAL_ERROR);
                return;
            }

            log.actID = actID;
            WriteFile(Util.EncryptString(SETTLEMENT_HEADER + new JavaScriptSerializer().Serialize(log)));
        }

        public void WriteLog(TransactionQR log)
        {
            if (actID == null)
            {
                generalProgramEvent(Util.GeneralMessage.CONFIG_GENERAL_ERROR);
                return;
            }

            log.actID = actID;
            WriteFile(Util.EncryptString(QR_HEADER + new JavaScriptSerializer().Serialize(log)));
        }

        public void GetLogList()
        {
            cardList.Clear();
            settlementList.Clear();
            qrList.Clear();

            string[] rawLines = ReadFile();
            if (rawLines != null)
            {
                // Lines are appended in write order, so reversing puts the most recent record
                // first; card lines written A, B, C come back as C, B, A.
                Array.Reverse(rawLines);
                foreach(string line in rawLines)
                {
                    string decodedLine = Util.DecryptString(line);
                    // Lines whose decrypted text starts with none of the three tags are skipped.
                    if (decodedLine.StartsWith(CARD_HEADER))
                    {
                        // Substring drops the tag and leaves only the JSON text for
                        // deserialization.
                        cardList.Add(new JavaScriptSerializer().Deserialize<TransactionCard>(decodedLine.Substring(CARD_HEADER.Length)));
                    }
                    else if (decodedLine.StartsWith(SETTLEMENT_HEADER))
                    {
                        settlementList.Add(new JavaScriptSerializer().Deserialize<TransactionSettlement>(decodedLine.Substring(SETTLEMENT_HEADER.Length)));
                    }
                    else if (decodedLine.StartsWith(QR_HEADER))
                    {
                        qrList.Add(new JavaScriptSerializer().Deserialize<TransactionQR>(decodedLine.Substring(QR_HEADER.Length)));
                    }
                }
            }
        }
    }
}
