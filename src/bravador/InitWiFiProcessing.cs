using System;
using System.Net.Sockets;
using System.Threading;
using WebSocketSharp;

namespace bravador
{
    public class InitWiFiProcessing
    {
        private const int TCP_CONNECT_TIMEOUT = 10; //10s

        /// <summary>
        /// Set only after a successful connect and set to null by ShutDownProcesses, so together
        /// with portString they hold the endpoint of the live link or nothing.
        /// </summary>
        private string ipString;
        private string portString;

        /// <summary>
        /// Shared by the message handler and ShutDownProcesses: while true, text is forwarded; once
        /// cleared, forwarding stops and no further disconnect is reported.
        /// </summary>
        private bool isWiFiReading;

        #region Delegates
        public delegate void GeneralInitWifiEventHandler(Util.GeneralMessage generalMessage);
        #endregion

        #region Events
        public event GeneralInitWifiEventHandler generalInitWiFiEvent;
        #endregion

        #region Init-WiFi
        /// <summary>
        /// Returned by IsWiFiTerminalInitialized; set true only when the socket reaches the Open
        /// state after Connect.
        /// </summary>
        private bool isTerminalReady;
        private WebSocket ws;

        #region Delegates
        public delegate void InitWiFiTerminalDataReceivedEventHandler(string jsonRcv);
        #endregion

        #region Events
        public event InitWiFiTerminalDataReceivedEventHandler initWifiTerminalDataReceived;
        #endregion

        public bool IsWiFiTerminalInitialized()
        {
            return isTerminalReady;
        }

        public void InitializeWiFiTerminalConnection(string ip, string port)
        {
            try
            {
                ws = new WebSocket("ws://" + ip + ":" + port);
                ws.WaitTime = TimeSpan.FromSeconds(TCP_CONNECT_TIMEOUT);
                Util.WriteDebug("Establishing Init Terminal Connection to " + ip + ", " + port + "...");
                // Connect blocks until the handshake ends. Success is judged only by ReadyState
                // being Open afterwards, and any other state is reported as
                // WIFI_TERMINAL_CONNECT_TIMEOUT rather than thrown.
                ws.Connect();

                bool connectionSuccess = false;
                if (ws.ReadyState.Equals(WebSocketState.Open))
                {
                    connectionSuccess = true;
                }

                if (connectionSuccess)
                {
                    isTerminalReady = true;
                    ipString = ip;
                    portString = port;
                    Util.WriteDebug("Init Terminal Connected");
                    StartReading();
                }
                else
                {
                    generalInitWiFiEvent(Util.GeneralMessage.WIFI_TERMINAL_CONNECT_TIMEOUT);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from building or connecting the socket are logged and turned into
                // WIFI_TERMINAL_CONNECT_ERROR, so they do not reach the caller.
                Util.WriteDebug(ex.Message);
                Util.WriteDebug(ex.StackTrace);
                generalInitWiFiEvent(Util.GeneralMessage.WIFI_TERMINAL_CONNECT_ERROR);
            }
        }

        /// <summary>
        /// Logs every attempted send first, then sends only when the socket is Open. A failed send
        /// becomes WIFI_TERMINAL_WRITE_ERROR, and a socket in any other state gives
        /// WIFI_TERMINAL_NOT_INITIALIZED.
        /// </summary>
        public void WriteWebScoketData(string jsonSend)
        {
            Util.WriteDebug("[WiFi WS-SND] " + jsonSend);

            if (ws.ReadyState.Equals(WebSocketState.Open))
            {
                try
                {
                    ws.Send(jsonSend);
                }
                catch (Exception ex)
                {
                    generalInitWiFiEvent(Util.GeneralMessage.WIFI_TERMINAL_WRITE_ERROR);
                }
            }
            else
            {
                generalInitWiFiEvent(Util.GeneralMessage.WIFI_TERMINAL_NOT_INITIALIZED);
            }
        }

        private void StartReading()
        {
            try
            {
                Thread wifiReadThread = new Thread(ReadWiFiTerminalData);
                // The flag is raised before the thread starts, so the handler it attaches forwards
                // from the first message.
                isWiFiReading = true;
                wifiReadThread.Start();
            }
            catch (Exception ex)
            {
                Util.WriteDebug(ex.Message);
                Util.WriteDebug(ex.StackTrace);
                generalInitWiFiEvent(Util.GeneralMessage.WIFI_TERMINAL_CONNECT_ERROR);
            }
        }

        private void ReadWiFiTerminalData()
        {
            try
            {
                // The thread only attaches this handler and then ends; the WebSocket library calls
                // the handler for each incoming message.
                ws.OnMessage += (sender, e) =>
                {
                    // Text messages are passed on as received, but only while the reading flag is
                    // on.
                    if (e.Data != null)
                    {
                        if (isWiFiReading)
                        {
                            initWifiTerminalDataReceived(e.Data);
                        }
                    }
                    else if (e.IsPing)
                    {
                        Util.WriteDebug(e.IsPing.ToString());
                    }
                    else
                    {
                        // A message that is neither text nor ping is taken as the link going away.
                        // The flag is cleared before the event is raised, so the disconnect is
                        // reported once.
                        if (isWiFiReading)
                        {
                            isWiFiReading = false;
                            generalInitWiFiEvent(Util.GeneralMessage.WIFI_TERMINAL_DISCONNECTED);
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                Util.WriteDebug(ex.Message);
                Util.WriteDebug(ex.StackTrace);
            }
        }

        public void ShutDownProcesses()
        {
            Util.WriteDebug("Shutting Init Terminal Connection");
            // Clearing the flag first makes the handler drop later messages and skip the
            // disconnect report for a close started here.
            isWiFiReading = false;
            ipString = null;
            portString = null;

            try
            {
                if (ws != null) ws.Close();
            }
            catch (Exception) { }
            try
            {
                if (ws != null) ws.Close();
            }
            catch (Exception) { }
        }
        #endregion
    }
}
