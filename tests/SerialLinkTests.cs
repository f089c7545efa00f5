/*
 * Tests the serial link over a socat pseudo-terminal pair. ProgramProcessing opens the COM7 end,
 * and the test reads and writes the "terminal" end. The device file lists one device whose caption
 * names COM7, and InitializeSerialPort must open it without raising any event. The second test
 * removes the device file and expects the faults to be reported in order.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using bravador;
using Xunit;

namespace norlemex.Tests
{
    public class SerialLinkTests
    {
        private static readonly string baseDir = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string deviceFile = Path.Combine(baseDir, "norlemex_devices.txt");

        [Fact]
        public void TerminalOnSocatPairIsFoundWrittenAndRead()
        {
            // Old links from an earlier run are removed before socat makes new ones.
            File.Delete(Path.Combine(baseDir, "COM7"));
            File.Delete(Path.Combine(baseDir, "terminal"));
            // The raw,echo=0 options pass bytes through unchanged and stop each pseudo-terminal
            // from echoing writes back.
            Process socat = Process.Start(new ProcessStartInfo("socat", "-d pty,link=COM7,raw,echo=0 pty,link=terminal,raw,echo=0") { WorkingDirectory = baseDir });
            File.WriteAllText(deviceFile, "Newland HS-USB Android GPS 9120 MI_02|Newland HS-USB Android GPS 9120 MI_02 (COM7)\n");
            BlockingCollection<Util.GeneralMessage> events = new BlockingCollection<Util.GeneralMessage>();
            BlockingCollection<string> received = new BlockingCollection<string>();
            ProgramProcessing processing = new ProgramProcessing();
            processing.generalProgramEvent += events.Add;
            processing.serialPortDataReceived += received.Add;
            try
            {
                // socat creates its links after it starts, so the test waits up to 5 seconds (50 ×
                // 100 ms) for them.
                for (int i = 0; i < 50 && !File.Exists(Path.Combine(baseDir, "terminal")); i++) Thread.Sleep(100);
                FileStream terminal = new FileStream(Path.Combine(baseDir, "terminal"), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);

                processing.InitializeSerialPort();
                // No events here means the device was found and its port opened.
                Assert.Empty(events);

                processing.WriteSerialPortData("{\"a\":1}");
                processing.WriteSerialPortData(new byte[] { 0x02, 0x03 });
                Task<string> read = Task.Run(() =>
                {
                    StringBuilder text = new StringBuilder();
                    byte[] buffer = new byte[64];
                    while (text.Length < 9) text.Append(Encoding.ASCII.GetString(buffer, 0, terminal.Read(buffer, 0, buffer.Length)));
                    return text.ToString();
                });
                Assert.True(read.Wait(5000));
                Assert.Equal("{\"a\":1}\u0002\u0003", read.Result);

                byte[] reply = Encoding.ASCII.GetBytes("{\"responseCode\":\"00\"}");
                terminal.Write(reply, 0, reply.Length);
                terminal.Flush();
                string got = "", part;
                while (got.Length < reply.Length && received.TryTake(out part, 5000)) got += part;
                Assert.Equal("{\"responseCode\":\"00\"}", got);
            }
            finally
            {
                processing.ShutDownProcesses();
                Process.Start("kill", socat.Id.ToString()).WaitForExit();
                socat.WaitForExit();
                File.Delete(deviceFile);
            }
        }

        [Fact]
        public void MissingTerminalAndWriteBeforeInitAreReported()
        {
            File.Delete(deviceFile);
            BlockingCollection<Util.GeneralMessage> events = new BlockingCollection<Util.GeneralMessage>();
            ProgramProcessing processing = new ProgramProcessing();
            processing.generalProgramEvent += events.Add;

            processing.WriteSerialPortData("{}");
            processing.InitializeSerialPort();

            // The order matters: the write before initialization gives
            // SERIAL_PORT_NOT_INITIALIZED, and then initialization with no device file gives
            // SERIAL_PORT_NOT_FOUND.
            Assert.Equal(new[] { Util.GeneralMessage.SERIAL_PORT_NOT_INITIALIZED, Util.GeneralMessage.SERIAL_PORT_NOT_FOUND }, events.ToArray());
        }
    }
}
