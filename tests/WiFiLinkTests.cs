/*
 * TerminalPeer plays the Wi-Fi terminal as a websocket-sharp service: it stores each message in a
 * static collection and answers with a fixed response. WiFiLinkTests checks that
 * InitWiFiProcessing sends a request and receives the reply. It also checks that a port with no
 * listener leaves the link uninitialized and raises WIFI_TERMINAL_CONNECT_TIMEOUT.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using bravador;
using WebSocketSharp;
using WebSocketSharp.Server;
using Xunit;

namespace norlemex.Tests
{
    /// <summary>
    /// The Wi-Fi terminal's side of the WebSocket: keeps what it gets and answers each message.
    /// </summary>
    public class TerminalPeer : WebSocketBehavior
    {
        /// <summary>
        /// The collection is static because websocket-sharp creates the behavior instances itself,
        /// so the tests cannot reach them; it is shared by every server, including the one in
        /// ProgramTests.
        /// </summary>
        public static readonly BlockingCollection<string> Received = new BlockingCollection<string>();

        protected override void OnMessage(MessageEventArgs e)
        {
            Received.Add(e.Data);
            // The answer goes back on the same session, so the client receives it through
            // initWifiTerminalDataReceived.
            Send("{\"responseCode\":\"00\"}");
        }

        public static WebSocketServer Start(out int port)
        {
            // A listener on port 0 finds a free port, and it is stopped so the WebSocket server
            // can bind to that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            WebSocketServer server = new WebSocketServer("ws://127.0.0.1:" + port);
            server.AddWebSocketService<TerminalPeer>("/");
            server.Start();
            return server;
        }
    }

    public class WiFiLinkTests
    {
        [Fact]
        public void WiFiTerminalLinkCarriesRequestAndReply()
        {
            int port;
            WebSocketServer server = TerminalPeer.Start(out port);
            BlockingCollection<string> replies = new BlockingCollection<string>();
            InitWiFiProcessing wifi = new InitWiFiProcessing();
            wifi.initWifiTerminalDataReceived += replies.Add;
            try
            {
                wifi.InitializeWiFiTerminalConnection("127.0.0.1", port.ToString());
                Assert.True(wifi.IsWiFiTerminalInitialized());

                wifi.WriteWebScoketData("{\"tranType\":\"00\"}");
                string text;
                Assert.True(TerminalPeer.Received.TryTake(out text, 5000));
                Assert.Equal("{\"tranType\":\"00\"}", text);
                Assert.True(replies.TryTake(out text, 5000));
                Assert.Equal("{\"responseCode\":\"00\"}", text);
            }
            finally
            {
                wifi.ShutDownProcesses();
                server.Stop();
            }
        }

        [Fact]
        public void ClosedPortIsReportedAsTimeout()
        {
            int port;
            // Starting and then stopping a server leaves a known port with nothing listening.
            TerminalPeer.Start(out port).Stop();
            BlockingCollection<Util.GeneralMessage> events = new BlockingCollection<Util.GeneralMessage>();
            InitWiFiProcessing wifi = new InitWiFiProcessing();
            wifi.generalInitWiFiEvent += events.Add;

            wifi.InitializeWiFiTerminalConnection("127.0.0.1", port.ToString());

            Assert.False(wifi.IsWiFiTerminalInitialized());
            // A refused connection is expected to be reported once, as a timeout rather than a
            // connect error.
            Assert.Equal(new[] { Util.GeneralMessage.WIFI_TERMINAL_CONNECT_TIMEOUT }, events.ToArray());
        }
    }
}
