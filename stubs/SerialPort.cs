// Stand-in for System.IO.Ports.SerialPort off Windows, where Mono's SerialPort neither opens a
// pseudo-terminal nor raises DataReceived. Only the members that ProgramProcessing calls: the port
// name is opened as a device file next to the program (such as the link COM7 that socat makes), and
// a reader thread raises DataReceived when bytes arrive.
using System.Text;
using System.Threading;

namespace System.IO.Ports
{
    public delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);

    public class SerialDataReceivedEventArgs : EventArgs
    {
    }

    public class SerialPort
    {
        private readonly string portName;
        private readonly MemoryStream received = new MemoryStream();
        private FileStream stream;

        public event SerialDataReceivedEventHandler DataReceived;

        public SerialPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            this.portName = portName;
        }

        public int BytesToRead
        {
            get { lock (received) { return (int)received.Length; } }
        }

        public void Open()
        {
            stream = new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, portName), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            Thread readThread = new Thread(ReadLoop);
            readThread.IsBackground = true;
            readThread.Start(stream);
        }

        public void Close()
        {
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
            stream.Flush();
        }

        public void Write(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            Write(bytes, 0, bytes.Length);
        }

        public string ReadExisting()
        {
            lock (received)
            {
                string text = Encoding.ASCII.GetString(received.ToArray());
                received.SetLength(0);
                return text;
            }
        }

        private void ReadLoop(object readStream)
        {
            byte[] buffer = new byte[1024];
            try
            {
                int count;
                while ((count = ((FileStream)readStream).Read(buffer, 0, buffer.Length)) > 0)
                {
                    lock (received)
                    {
                        received.Write(buffer, 0, count);
                    }
                    if (DataReceived != null)
                    {
                        DataReceived(this, new SerialDataReceivedEventArgs());
                    }
                }
            }
            catch (Exception)
            {
                // The device went away or the port was closed: the reader ends.
            }
        }
    }
}
