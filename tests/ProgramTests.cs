/*
 * Runs Main end to end, with settings pointing at a loopback bank listener and a WebSocket
 * terminal peer, and one JSON line as standard input. The line must reach the terminal, and a bank
 * connection must be waiting on the listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using norlemex.Properties;
using WebSocketSharp.Server;
using Xunit;

// The tests share the pool, log and device files next to the program and the console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace norlemex.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void MainSendsInputLineToTerminalAndConnectsBank()
        {
            TcpListener bank = new TcpListener(IPAddress.Loopback, 0);
            bank.Start();
            int wifiPort;
            WebSocketServer terminal = TerminalPeer.Start(out wifiPort);
            Settings.Default["BankIP"] = "127.0.0.1";
            Settings.Default["BankPort"] = ((IPEndPoint)bank.LocalEndpoint).Port;
            Settings.Default["WiFiIP"] = "127.0.0.1";
            Settings.Default["WiFiPort"] = wifiPort.ToString();
            TextReader stdin = Console.In;
            // The reader ends after one line, so Main's read loop stops and Main returns.
            Console.SetIn(new StringReader("{\"tranType\":\"00\"}\n"));
            try
            {
                // Main runs on a task with a 30-second limit, so a hang fails the test instead of
                // blocking the run.
                Assert.True(Task.Run(() => Program.Main(new string[0])).Wait(30000));

                string text;
                Assert.True(TerminalPeer.Received.TryTake(out text, 5000));
                Assert.Equal("{\"tranType\":\"00\"}", text);
                // Pending is true when a connection is waiting to be accepted, which shows Main
                // connected to the bank; the test never accepts it.
                Assert.True(bank.Pending());
            }
            finally
            {
                // The real console input is put back for the later tests.
                Console.SetIn(stdin);
                terminal.Stop();
                bank.Stop();
            }
        }
    }
}
