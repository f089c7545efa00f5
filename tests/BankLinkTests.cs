/*
 * Exercises ProgramProcessing's bank TCP link against a loopback listener. Bytes written reach the
 * peer unchanged, and bytes from the peer come back through bankDataReceived. Closing the peer
 * raises BANK_DISCONNECTED, and connecting to a stopped listener fails with BANK_CONNECT_ERROR.
 * Events are collected in blocking collections so the test can wait for events raised on other
 * threads.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using bravador;
using Xunit;

namespace norlemex.Tests
{
    public class BankLinkTests
    {
        [Fact]
        public void BankLinkCarriesBytesBothWaysAndReportsDisconnect()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            BlockingCollection<Util.GeneralMessage> events = new BlockingCollection<Util.GeneralMessage>();
            BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
            ProgramProcessing processing = new ProgramProcessing();
            processing.generalProgramEvent += events.Add;
            processing.bankDataReceived += received.Add;

            Assert.True(processing.InitializeBankConnection("127.0.0.1", port));
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                processing.WriteBankData(new byte[] { 0x02, 0x00, 0x41 });
                byte[] buffer = new byte[3];
                int count = 0;
                peer.ReceiveTimeout = 5000;
                // A TCP read may return fewer bytes than asked for, so it loops until all three
                // arrive; ReceiveTimeout turns a missing byte into an exception rather than a
                // hang.
                while (count < 3)
                {
                    count += peer.GetStream().Read(buffer, count, 3 - count);
                }
                Assert.Equal(new byte[] { 0x02, 0x00, 0x41 }, buffer);

                peer.GetStream().Write(new byte[] { 0x06, 0x30 }, 0, 2);
                byte[] reply;
                Assert.True(received.TryTake(out reply, 5000));
                Assert.Equal(new byte[] { 0x06, 0x30 }, reply);
            }
            Util.GeneralMessage message;
            Assert.True(events.TryTake(out message, 5000));
            Assert.Equal(Util.GeneralMessage.BANK_DISCONNECTED, message);
            processing.ShutDownProcesses();
            listener.Stop();

            // With the listener stopped, the same port refuses the connection, so initialization
            // must return false.
            Assert.False(processing.InitializeBankConnection("127.0.0.1", port));
            Assert.True(events.TryTake(out message, 5000));
            Assert.Equal(Util.GeneralMessage.BANK_CONNECT_ERROR, message);
        }

        [Fact]
        public void WriteWithoutBankLinkIsReported()
        {
            BlockingCollection<Util.GeneralMessage> events = new BlockingCollection<Util.GeneralMessage>();
            ProgramProcessing processing = new ProgramProcessing();
            processing.generalProgramEvent += events.Add;

            processing.WriteBankData(new byte[] { 0x02 });

            // The events are read at once, so exactly one BANK_NOT_INITIALIZED must have been
            // raised before WriteBankData returns.
            Assert.Equal(new[] { Util.GeneralMessage.BANK_NOT_INITIALIZED }, events.ToArray());
        }
    }
}
