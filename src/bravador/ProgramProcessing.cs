/*
 * Manages the program's outside links: a USB serial port found through WMI by device description,
 * and a TCP connection to a bank host. Each is opened by an Initialize method and written by a
 * Write method. Incoming data arrives either on the serial port's DataReceived handler or on a
 * dedicated bank reader thread, and is raised as serialPortDataReceived or bankDataReceived.
 * Connection, read and write problems go out through generalProgramEvent as Util.GeneralMessage
 * values. The reading flags are shared between reader and shutdown code: ShutDownBankProcess
 * closes only the bank link, while ShutDownProcesses clears all flags and also closes the serial
 * port, listener and terminal client fields.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Net.Sockets;
using System.Threading;
using WebSocketSharp;

namespace bravador
{
    public class ProgramProcessing
    {
        private const int WIFI_TERMINAL_CONNECT_TIMEOUT = 10; //10s

        #region ServerThread
        private Thread serverThread;
        #endregion

        #region SerialPort
        private SerialPort sp;
        /// <summary>
        /// Port name parsed from serialPortCaption. It is kept across calls, so once set, a later
        /// InitializeSerialPort makes only one search pass before opening it.
        /// </summary>
        private string serialPortString;
        private string serialPortCaption;
        #endregion

        #region Bank
        private string bankIP;
        private string bankPort;
        #endregion

        private string serverIP;
        private string serverPort;

        #region TcpClient
        private TcpListener serverListener;
        private TcpClient bankClient;
        private TcpClient terminalClient;
        #endregion

        #region Stream
        private Stream bankStream;
        private Stream terminalStream;
        #endregion

        /// <summary>
        /// Cleared to end the loop in ReadBankData; the reader and both shutdown methods share it.
        /// </summary>
        private bool isBankReading;
        private bool isWiFiReading;
        private bool isServerRunning;

        #region Delegates
        public delegate void BankDataReceivedEventHandler(byte[] byteMessage);
        public delegate void WiFiTerminalDataReceivedEventHandler(byte[] byteMessage);
        public delegate void GeneralProgramEventHandler(Util.GeneralMessage generalMessage);
        public delegate void SerialPortDataReceivedEventHandler(string jsonRcv);
        #endregion

        #region Events
        public event GeneralProgramEventHandler generalProgramEvent;
        public event SerialPortDataReceivedEventHandler serialPortDataReceived;
        public event BankDataReceivedEventHandler bankDataReceived;
        public event WiFiTerminalDataReceivedEventHandler wifiTerminalDataReceived;
        #endregion

        public bool IsSerialPortInitialized()
        {
            // Checks only that sp is non-null; a failed open sets it back to null.
            return sp != null;
        }

        /// <summary>
        /// Runs in two phases: find the device's COM name through WMI, then open it. Each phase
        /// retries with pauses and reports SERIAL_PORT_NOT_FOUND or SERIAL_PORT_CONNECT_ERROR when
        /// it gives up.
        /// </summary>
        public void InitializeSerialPort()
        {
            bool isPortInitialized = true;
            Thread.Sleep(300);
            try
            {
                int loopCount = 1;
                do
                {
                    // Queries Plug and Play devices of the class given by this GUID. The foreach
                    // does not stop at a match, so when several devices share the expected
                    // Description, the last one found wins.
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE ClassGuid=\"{4d36e978-e325-11ce-bfc1-08002be10318}\"");
                    foreach (ManagementObject queryObj in searcher.Get())
                    {
                        if (queryObj.GetPropertyValue("Description").Equals("Newland HS-USB Android GPS 9120 MI_02"))
                        {
                            serialPortCaption = queryObj.GetPropertyValue("Caption").ToString();
                            // Example: a caption ending "(COM5)" gives the substring from the last
                            // "(COM", "(COM5)", and with both brackets removed, "COM5". A caption
                            // without "(COM" makes LastIndexOf return -1 and Substring throw; the
                            // outer catch logs that, which ends the search.
                            serialPortString = serialPortCaption.Substring(serialPortCaption.LastIndexOf("(COM")).Replace("(", string.Empty).Replace(")", string.Empty);
                            Util.WriteDebug(serialPortString);
                        }
                    }

                    // After passes one to six, loopCount runs from 2 to 7, so there are at most
                    // six passes. The first retry is immediate, and a 700 ms pause follows each
                    // pass from the second on.
                    loopCount++;
                    if (loopCount > 2)
                    {
                        Thread.Sleep(700);
                    }
                }
                while (String.IsNullOrEmpty(serialPortString) && loopCount < 7);
            }
            catch (Exception ex)
            {
                Util.WriteDebug(ex.Message);
                Util.WriteDebug(ex.StackTrace);
            }

            if (String.IsNullOrEmpty(serialPortString))
            {
                generalProgramEvent(Util.GeneralMessage.SERIAL_PORT_NOT_FOUND);
            }
            else
            {
                // Up to five open tries: the loop ends when loopCount reaches 6, and a 700 ms
                // pause follows each try from the second on, including a successful one.
                int loopCount = 1;
                do
                {
                    isPortInitialized = true;
                    try
                    {
                        // Each try builds a fresh port at 9600 baud, no parity, 8 data bits and
                        // one stop bit, and hooks PortDataReceived before opening.
                        sp = new SerialPort(serialPortString, 9600, Parity.None, 8, StopBits.One);
                        sp.DataReceived += new SerialDataReceivedEventHandler(PortDataReceived);
                        sp.Open();
                    }
                    catch (Exception ex)
                    {
                        isPortInitialized = false;
                        Util.WriteDebug(ex.Message);
                        Util.WriteDebug(ex.StackTrace);
                    }

                    // Closes the port after a failed Open so the next try can claim it, and clears
                    // sp so IsSerialPortInitialized returns false after all tries fail.
                    if (!isPortInitialized && sp != null)
                    {
                        sp.Close();
                        sp = null;
                    }

                    loopCount++;
                    if (loopCount > 2)
                    {
                        Thread.Sleep(700);
                    }
                }
                while (!isPortInitialized && loopCount < 6);

                if (!isPortInitialized)
                {
                    generalProgramEvent(Util.GeneralMessage.SERIAL_PORT_CONNECT_ERROR);
                }
            }
        }

        /// <summary>
        /// Logs the bytes as hex, then writes them. It reports SERIAL_PORT_WRITE_ERROR when the
        /// write fails, or SERIAL_PORT_NOT_INITIALIZED when there is no port.
        /// </summary>
        public void WriteSerialPortData(byte[] byteData)
        {
            if (sp != null)
            {
                Util.WriteDebug("[SP-SND] " + Util.Bytes_To_HexString(byteData, true));
                try
                {
                    sp.Write(byteData, 0, byteData.Length);
                }
                catch (Exception ex)
                {
                    Util.WriteDebug(ex.Message);
                    Util.WriteDebug(ex.StackTrace);
                    generalProgramEvent(Util.GeneralMessage.SERIAL_PORT_WRITE_ERROR);
                }
            }
            else
            {
                generalProgramEvent(Util.GeneralMessage.SERIAL_PORT_NOT_INITIALIZED);
            }
        }

        public void WriteSerialPortData(string jsonSend)
        {
            if (sp != null)
            {
                Util.WriteDebug("[SP-SND] " + jsonSend);
                try
                {
                    // SerialPort.Write(string) encodes the text with the port's Encoding, which is
                    // ASCII by default.
                    sp.Write(jsonSend);
                }
                catch (Exception ex)
                {
                    Util.WriteDebug(ex.Message);
                    Util.WriteDebug(ex.StackTrace);
                    generalProgramEvent(Util.GeneralMessage.SERIAL_PORT_WRITE_ERROR);
                }
            }
            else
            {
                generalProgramEvent(Util.GeneralMessage.SERIAL_PORT_NOT_INITIALIZED);
            }
        }

        private void PortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // ShutDownProcesses may set sp to null while this runs, so it is read once.
                SerialPort port = sp;
                if (port != null && port.BytesToRead > 0)
                {
                    // ReadExisting returns whatever is buffered as text, so one message may reach
                    // serialPortDataReceived in pieces, or several may arrive in one string. No
                    // framing is done here.
                    string jsonRcv = port.ReadExisting();

                    serialPortDataReceived(jsonRcv);
                }
            }
            catch (Exception ex)
            {
                Util.WriteDebug(ex.Message);
                Util.WriteDebug(ex.StackTrace);
                generalProgramEvent(Util.GeneralMessage.SERIAL_PORT_READ_ERROR);
            }
        }

        public bool IsBankInitialized()
        {
            // True only after a connect whose stream was obtained; both shutdown methods set these
            // fields to null.
            return bankClient != null && bankStream != null;
        }

        /// <summary>
        /// Returns true only when the link is up and the reader thread has started. A timeout or
        /// failure is also reported through generalProgramEvent.
        /// </summary>
        public bool InitializeBankConnection(string ip, int port)
        {
            bool connectionSuccess = false;
            try
            {
                bankClient = new TcpClient();
                Util.WriteDebug("Establishing Bank Connection to " + ip + ", " + port + "...");

                // A connect that times out is cancelled by closing bankClient.
                bool connected = bankClient.BeginConnect(ip, port, null, null).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10));
                if (!connected)
                {
                    bankClient.Close();
                    generalProgramEvent(Util.GeneralMessage.BANK_CONNECT_TIMEOUT);
                }
                else
                {
                    // WaitOne returning true means the connect attempt finished, not that it
                    // succeeded. A refused connect makes GetStream throw, which the catch reports
                    // as BANK_CONNECT_ERROR.
                    bankStream = bankClient.GetStream();
                    bankIP = ip;
                    bankPort = port.ToString();
                    Util.WriteDebug("Bank Connected");

                    Thread bankReadThread = new Thread(ReadBankData);
                    // Set before Start so the loop in ReadBankData passes its first check.
                    isBankReading = true;
                    bankReadThread.Start();
                    connectionSuccess = true;
                }
            }
            catch (Exception ex)
            {
                Util.WriteDebug(ex.Message);
                Util.WriteDebug(ex.StackTrace);
                generalProgramEvent(Util.GeneralMessage.BANK_CONNECT_ERROR);
            }
            return connectionSuccess;
        }

        public void WriteBankData(byte[] byteData)
        {
            // Logged before the stream check, so sends made with no connection still appear in the
            // log. A failed write reports BANK_WRITE_ERROR without logging the exception.
            Util.WriteDebug("[Bank TCP-SND] " + Util.Bytes_To_HexString(byteData, true));
            if (bankStream != null)
            {
                try
                {
                    bankStream.Write(byteData, 0, byteData.Length);
                }
                catch (Exception ex)
                {
                    generalProgramEvent(Util.GeneralMessage.BANK_WRITE_ERROR);
                }
            }
            else
            {
                generalProgramEvent(Util.GeneralMessage.BANK_NOT_INITIALIZED);
            }
        }

        private void ReadBankData()
        {
            while (isBankReading)
            {
                try
                {
                    // Read blocks until data, end of stream or an error, and returns up to 1000
                    // bytes. Example: a 250-byte reply read in one call is copied into a 250-byte
                    // array; a longer or split reply reaches bankDataReceived over several events.
                    byte[] receiveData = new byte[1000];
                    int intLength = bankStream.Read(receiveData, 0, 1000);
                    byte[] receiveResponse = new byte[intLength];

                    for (int i = 0; i < intLength; i++)
                    {
                        receiveResponse[i] = receiveData[i];
                    }

                    // A read of 0 bytes, or a failed read, means the host closed or reset the link.
                    // The flag then stops the loop and makes sure the disconnect is reported only
                    // once.
                    if (intLength != 0)
                    {
                        bankDataReceived(receiveResponse);
                    }
                    else
                    {
                        if (isBankReading)
                        {
                            isBankReading = false;
                            generalProgramEvent(Util.GeneralMessage.BANK_DISCONNECTED);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // After a shutdown clears the flag and closes the stream, the blocked Read
                    // throws here. The cleared flag suppresses the report and ends the loop.
                    Util.WriteDebug(ex.Message);
                    Util.WriteDebug(ex.StackTrace);
                    if (isBankReading)
                    {
                        isBankReading = false;
                        generalProgramEvent(Util.GeneralMessage.BANK_DISCONNECTED);
                    }
                }
            }
        }

        public void ShutDownBankProcess()
        {
            // The flag is cleared before closing, so the reader thread's resulting read failure is
            // not reported as BANK_DISCONNECTED.
            isBankReading = false;

            try
            {
                if (bankStream != null)
                {
                    bankStream.Close();
                    bankStream = null;
                }
            }
            catch (Exception) { }
            try
            {
                if (bankClient != null)
                {
                    bankClient.Close();
                    bankClient = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Clears every flag first, then closes each link in its own try block so one failure does
        /// not stop the rest. Fields are set to null so that IsSerialPortInitialized and
        /// IsBankInitialized return false afterwards.
        /// </summary>
        public void ShutDownProcesses()
        {
            isBankReading = false;
            isWiFiReading = false;
            isServerRunning = false;

            try
            {
                if (sp != null)
                {
                    sp.Close();
                    sp = null;
                }
            }
            catch (Exception) { }

            Thread.Sleep(200);

            try
            {
                if (bankStream != null)
                {
                    bankStream.Close();
                    bankStream = null;
                }
            }
            catch (Exception) { }
            try
            {
                if (bankClient != null)
                {
                    bankClient.Close();
                    bankClient = null;
                }
            }
            catch (Exception) { }
            try
            {
                if (serverListener != null)
                {
                    serverListener.Stop();
                    serverListener = null;
                }
            }
            catch (Exception) { }
            try
            {
                if (terminalStream != null)
                {
                    terminalStream.Close();
                    terminalStream = null;
                }
            }
            catch (Exception) { }
            try
            {
                if (terminalClient != null)
                {
                    terminalClient.Close();
                    terminalClient = null;
                }
            }
            catch (Exception) { }
        }
    }
}
