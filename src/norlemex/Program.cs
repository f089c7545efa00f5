/*
 * Acts as a console host. It claims a port for this process, sends the processing objects' events
 * to debug output, opens the serial, bank and Wi-Fi links, and then relays standard input. Each
 * line goes to the Wi-Fi terminal while its WebSocket is initialized and to the serial port
 * otherwise. When input ends, both processing objects are shut down.
 */
using System;
using System.Diagnostics;
using bravador;
using norlemex.Properties;

namespace norlemex
{
    /// <summary>
    /// Takes this instance's port from the pool, opens the links to the terminal and the bank host,
    /// and sends each line read from standard input to the terminal until the input ends.
    /// </summary>
    static class Program
    {
        public static void Main(string[] args)
        {
            // The process id goes with the pool list so the pool can tie the port to this process;
            // null means no port could be given out, and Main then ends before opening any link.
            string port = new PortPool().GetAvailablePort(Settings.Default.PortPool, Process.GetCurrentProcess().Id);
            if (port == null)
            {
                Util.WriteDebug("No free port in the pool " + Settings.Default.PortPool);
                return;
            }
            Util.WriteDebug("Port " + port);

            ProgramProcessing programProcessing = new ProgramProcessing();
            programProcessing.generalProgramEvent += (generalMessage) => Util.WriteDebug(generalMessage.ToString());
            programProcessing.serialPortDataReceived += (jsonRcv) => Util.WriteDebug("[SP-RCV] " + jsonRcv);
            programProcessing.bankDataReceived += (byteMessage) => Util.WriteDebug("[Bank TCP-RCV] " + Util.Bytes_To_HexString(byteMessage, true));
            // Initialization is attempted every time; a failure only reaches generalProgramEvent,
            // and Main carries on.
            programProcessing.InitializeSerialPort();
            // An empty BankIP setting leaves the bank link unopened; the same rule for WiFiIP
            // below keeps all input on the serial port.
            if (!String.IsNullOrEmpty(Settings.Default.BankIP))
            {
                programProcessing.InitializeBankConnection(Settings.Default.BankIP, Settings.Default.BankPort);
            }

            InitWiFiProcessing initWiFiProcessing = new InitWiFiProcessing();
            initWiFiProcessing.generalInitWiFiEvent += (generalMessage) => Util.WriteDebug(generalMessage.ToString());
            initWiFiProcessing.initWifiTerminalDataReceived += (jsonRcv) => Util.WriteDebug("[WiFi WS-RCV] " + jsonRcv);
            if (!String.IsNullOrEmpty(Settings.Default.WiFiIP))
            {
                initWiFiProcessing.InitializeWiFiTerminalConnection(Settings.Default.WiFiIP, Settings.Default.WiFiPort);
            }

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Blank lines are skipped, so no empty message reaches either terminal.
                if (line.Length == 0)
                {
                    continue;
                }

                // The choice of link is made again for each line, not once at start.
                if (initWiFiProcessing.IsWiFiTerminalInitialized())
                {
                    initWiFiProcessing.WriteWebScoketData(line);
                }
                else
                {
                    programProcessing.WriteSerialPortData(line);
                }
            }

            // This is reached only when ReadLine returns null, that is, when standard input ends.
            programProcessing.ShutDownProcesses();
            initWiFiProcessing.ShutDownProcesses();
        }
    }
}
