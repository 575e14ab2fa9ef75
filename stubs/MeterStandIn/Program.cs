// Meter stand-in: a plain meter on a serial line, for running the program without the device.
// socat makes the port, a pty at $COM_PORTS/<name> for the program joined to this program's pipes;
// every reply is computed from the meter's state below, and each data write is printed.
// Usage: mono MeterStandIn.exe <name> <reading> <temperature> [<status bits>], e.g. COM3 1250 25.00,
// where the status bits (hex, e.g. 40 for temperature overflow) go into each reading's status byte.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace MeterStandIn
{
    class Program
    {
        static byte[] table = { 4, 1, 2, 3, 5, 0xFF, 0xFF };
        static int scaleCount = 5;
        static int current = 4;
        static int[] decimalPoint = Enumerable.Repeat(1, 256).ToArray();
        static int[] lowLimit = Enumerable.Repeat(500, 256).ToArray();
        static int[] highLimit = Enumerable.Repeat(3000, 256).ToArray();
        static bool[] atcOn = new bool[256];
        static bool[] lowOn = new bool[256];
        static bool[] highOn = Enumerable.Repeat(true, 256).ToArray();
        static bool multiple, celsius = true, sound, zeroOk = true;
        static int reading, temperature, zero, status;
        static byte[] memory = new byte[0x10000];

        static void Main(string[] args)
        {
            reading = int.Parse(args[1]);
            temperature = (int)Math.Round(double.Parse(args[2], CultureInfo.InvariantCulture) * 100);
            status = args.Length > 3 ? Convert.ToInt32(args[3], 16) : 0;
            string port = Path.Combine(Environment.GetEnvironmentVariable("COM_PORTS") ?? ".", args[0]);
            Process socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + port + " STDIO")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            while (!File.Exists(port))
                Thread.Sleep(20);
            Console.WriteLine("Meter on " + port);

            Stream line = socat.StandardOutput.BaseStream;
            List<byte> frame = new List<byte>();
            int b;
            while ((b = line.ReadByte()) >= 0)
            {
                frame.Add((byte)b);
                if (b != 10)
                    continue;
                byte[] reply = Answer(frame).Select(c => (byte)c).ToArray();
                frame.Clear();
                socat.StandardInput.BaseStream.Write(reply, 0, reply.Length);
                socat.StandardInput.BaseStream.Flush();
            }
        }

        static int CheckSum(IEnumerable<int> bytes)
        {
            return bytes.Sum(c => c - 0x20) % 95 + 0x20;
        }

        static string Reply(string body)
        {
            string frame = "{@" + body + "}";
            return frame + (char)CheckSum(frame.Select(c => (int)c));
        }

        static string Hex4(int value)
        {
            return ((ushort)value).ToString("X4");
        }

        static string Answer(List<byte> frame)
        {
            int start = frame.IndexOf((byte)'{');
            int end = frame.IndexOf((byte)'}', Math.Max(start, 0));
            if (start < 0 || end < start + 4 || end + 1 >= frame.Count || frame[end + 1] != CheckSum(frame.Skip(start).Take(end - start + 1).Select(c => (int)c)))
                return Reply("c");
            string command = "" + (char)frame[start + 2] + (char)frame[start + 3];
            string payload = new string(frame.Skip(start + 4).Take(end - start - 4).Select(c => (char)c).ToArray());
            switch (command)
            {
                case "AN":
                    return Reply("AN" + scaleCount + string.Concat(table.Select(n => n.ToString("X2"))));
                case "AS":
                    int flags = 0x80 | (multiple ? 0x01 : 0) | (celsius ? 0x02 : 0) | (atcOn[current] ? 0x04 : 0) | (sound ? 0x08 : 0)
                        | (zeroOk ? 0x10 : 0) | (highOn[current] ? 0x20 : 0) | (lowOn[current] ? 0x40 : 0);
                    return Reply("AS" + (char)flags + current.ToString("X2") + Hex4(lowLimit[current]) + Hex4(highLimit[current]) + decimalPoint[current].ToString("X"));
                case "BS":
                    flags = payload[0];
                    multiple = (flags & 0x01) != 0;
                    celsius = (flags & 0x02) != 0;
                    atcOn[current] = (flags & 0x04) != 0;
                    sound = (flags & 0x08) != 0;
                    highOn[current] = (flags & 0x20) != 0;
                    lowOn[current] = (flags & 0x40) != 0;
                    lowLimit[current] = Convert.ToInt32(payload.Substring(1, 4), 16);
                    highLimit[current] = Convert.ToInt32(payload.Substring(5, 4), 16);
                    return Reply("BS");
                case "BN":
                    int scale = Convert.ToInt32(payload, 16);
                    if (!table.Take(scaleCount).Contains((byte)scale))
                        return Reply("b");
                    current = scale;
                    return Reply("BN");
                case "DM":
                    bool over = (lowOn[current] && reading < lowLimit[current]) || (highOn[current] && reading > highLimit[current]);
                    return Reply("DM" + current.ToString("X2") + Hex4(reading) + Hex4(temperature) + (char)(0x80 | status | (over ? 0x02 : 0)) + decimalPoint[current].ToString("X"));
                case "CL":
                    zero = reading;
                    return Reply("CL" + Hex4(reading) + Hex4(temperature));
                case "CZ":
                    zeroOk = reading == zero;
                    return Reply("CZ" + current.ToString("X2") + Hex4(reading - zero) + Hex4(temperature) + (char)(0x80 | (zeroOk ? 0 : 0x02)));
                case "ED":
                    int address = Convert.ToInt32(payload.Substring(0, 4), 16);
                    string[] data = Enumerable.Range(0, 8).Select(i => payload.Substring(4 + 2 * i, 2)).ToArray();
                    for (int i = 0; i < 8; i++)
                        memory[(address + i) & 0xFFFF] = Convert.ToByte(data[i], 16);
                    Console.WriteLine("ED " + payload.Substring(0, 4) + ": " + string.Join(" ", data));
                    return Reply("ED");
                default:
                    return Reply("a");
            }
        }
    }
}
