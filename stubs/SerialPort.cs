// Stand-in for System.IO.Ports.SerialPort, compiled in where the build is not on Windows: under
// Mono the real class can neither set ReceivedBytesThreshold nor open a pseudo-terminal. It holds
// only what Measure_Process calls. The port is the tty named PortName in the folder that the
// environment variable COM_PORTS names, and its bytes move through libc.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace System.IO.Ports
{
    public class SerialPort : IDisposable
    {
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc")]
        private static extern int open(string path, int flags);
        [DllImport("libc")]
        private static extern int close(int fd);
        [DllImport("libc")]
        private static extern int poll(ref PollFd fds, uint nfds, int timeout);
        [DllImport("libc")]
        private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")]
        private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);

        private int fd = -1;
        private Thread reader;
        private readonly Queue<byte> arrived = new Queue<byte>();

        public string PortName { get; set; } = "COM1";
        /// <summary>
        /// Unlike the real class, which applies them to the port, this stub only stores BaudRate,
        /// DataBits, Parity, StopBits, the timeouts and the buffer sizes.
        /// </summary>
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public Parity Parity { get; set; }
        public StopBits StopBits { get; set; }
        public int ReadTimeout { get; set; }
        public int WriteTimeout { get; set; }
        public int ReadBufferSize { get; set; }
        public int WriteBufferSize { get; set; }
        public int ReceivedBytesThreshold { get; set; }
        public bool IsOpen { get { return fd >= 0; } }
        public event SerialDataReceivedEventHandler DataReceived;

        public void Open()
        {
            if (!PortName.StartsWith("COM"))
                throw new ArgumentException("The port name must begin with COM.", "PortName");
            fd = open(Path.Combine(Environment.GetEnvironmentVariable("COM_PORTS") ?? ".", PortName), 2 | 0x100);   // O_RDWR | O_NOCTTY
            if (fd < 0)
                throw new IOException("The port '" + PortName + "' does not exist.");
            reader = new Thread(Receive) { IsBackground = true };
            reader.Start(fd);
        }

        private void Receive(object port)
        {
            PollFd poller = new PollFd { fd = (int)port, events = 1 };
            byte[] buffer = new byte[256];
            while (fd == poller.fd)
            {
                if (poll(ref poller, 1, 50) <= 0)
                    continue;
                int length = (int)read(poller.fd, buffer, (IntPtr)buffer.Length);
                if (length <= 0)
                    return;
                lock (arrived)
                {
                    for (int i = 0; i < length; i++)
                        arrived.Enqueue(buffer[i]);
                }
                // DataReceived fires after every read, whatever ReceivedBytesThreshold holds, and
                // with null event arguments; the real class waits for the threshold and passes
                // SerialDataReceivedEventArgs.
                SerialDataReceivedEventHandler handler = DataReceived;
                if (handler != null)
                    handler(this, null);
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            lock (arrived)
            {
                // With nothing received this throws at once; the real class waits up to
                // ReadTimeout.
                if (arrived.Count == 0)
                    throw new TimeoutException();
                int length = 0;
                while (length < count && arrived.Count > 0)
                    buffer[offset + length++] = arrived.Dequeue();
                return length;
            }
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (!IsOpen)
                throw new InvalidOperationException("The port is closed.");
            byte[] bytes = new byte[count];
            Array.Copy(buffer, offset, bytes, 0, count);
            if ((int)write(fd, bytes, (IntPtr)count) < 0)
                throw new IOException("Writing to '" + PortName + "' failed.");
        }

        public void Close()
        {
            if (!IsOpen)
                return;
            int port = fd;
            fd = -1;
            reader.Join();
            close(port);
        }

        public void Dispose()
        {
            Close();
        }
    }
}
