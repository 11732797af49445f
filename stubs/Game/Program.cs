// Stand-in for the running game that feeds the visualizer: it connects, names its platform, and
// sends the packets given on its command line.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using rage.ToolLib;

namespace Game
{
    static class Program
    {
        const byte SetRuntimePlatform = 2;

        static int Main(string[] args)
        {
            if (args.Length < 4 || args.Length % 2 != 0)
            {
                Console.WriteLine("usage: Game <address> <port> <projectSettings file> <platform tag> [<type number> <body in hex>]...");
                return 2;
            }
            var projectSettings = new audProjectSettings(args[2]);
            projectSettings.SetCurrentPlatformByTag(args[3]);

            using (var client = new TcpClient(args[0], int.Parse(args[1])))
            {
                NetworkStream stream = client.GetStream();
                // The visualizer reads the platform's header in its starting, little-endian order.
                Send(stream, SetRuntimePlatform, Encoding.ASCII.GetBytes(args[3]), false);
                var receipt = new byte[8];
                for (int total = 0; total < receipt.Length; )
                {
                    total += stream.Read(receipt, total, receipt.Length - total);
                }
                Console.WriteLine("Receipt: " + BitConverter.ToString(receipt));

                for (int i = 4; i < args.Length; i += 2)
                {
                    string hex = args[i + 1];
                    byte[] body = Enumerable.Range(0, hex.Length / 2).Select(b => Convert.ToByte(hex.Substring(2 * b, 2), 16)).ToArray();
                    Send(stream, byte.Parse(args[i]), body, projectSettings.IsBigEndian());
                    Console.WriteLine("Sent type {0}, {1} bytes", args[i], body.Length);
                    Thread.Sleep(500);
                }
            }
            return 0;
        }

        /// <summary>
        /// The header: type at byte 0, timestamp at 1-4, body length at 5-6, in the given byte order.
        /// </summary>
        static void Send(Stream stream, byte type, byte[] body, bool isBigEndian)
        {
            var packet = new byte[8 + body.Length];
            packet[0] = type;
            byte[] timestamp = BitConverter.GetBytes((uint)Environment.TickCount);
            byte[] length = BitConverter.GetBytes((ushort)body.Length);
            if (isBigEndian)
            {
                timestamp = timestamp.Reverse();
                length = length.Reverse();
            }
            Array.Copy(timestamp, 0, packet, 1, 4);
            Array.Copy(length, 0, packet, 5, 2);
            Array.Copy(body, 0, packet, 8, body.Length);
            stream.Write(packet, 0, packet.Length);
        }
    }
}
