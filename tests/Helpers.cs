/*
 * Shared test helpers. Bytes builds and reads binary data in either byte order, wraps a body into
 * a visualizer packet and polls for a condition with a timeout. RecordingLog keeps warnings and
 * errors as text so tests can check them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using rage.ToolLib;
using rage.ToolLib.Logging;
using Visualization.Core;
using Xunit;

namespace Tests
{
    static class Bytes
    {
        /// <summary>
        /// Numbers in the given byte order; a string is zero-terminated ASCII.
        /// </summary>
        public static byte[] Of(bool bigEndian, params object[] values)
        {
            var stream = new MemoryStream();
            foreach (object value in values)
            {
                // The branch follows the boxed type, so a literal 1 is an int and 1u a uint; any
                // other type is unboxed as ulong, which throws InvalidCastException unless the
                // value is one.
                byte[] data = value is byte b ? new[] { b }
                    : value is string s ? Encoding.ASCII.GetBytes(s + "\0")
                    : value is uint u ? BitConverter.GetBytes(u)
                    : value is int i ? BitConverter.GetBytes(i)
                    : value is ushort us ? BitConverter.GetBytes(us)
                    : value is short sh ? BitConverter.GetBytes(sh)
                    : value is float f ? BitConverter.GetBytes(f)
                    : BitConverter.GetBytes((ulong)value);
                // Strings and single bytes are never reversed; e.g. Of(true, (ushort)2, "PC")
                // gives 00 02 50 43 00 when BitConverter yields little-endian bytes on the host.
                if (bigEndian && data.Length > 1 && !(value is string))
                {
                    Array.Reverse(data);
                }
                stream.Write(data, 0, data.Length);
            }
            return stream.ToArray();
        }

        public static uint[] UInts(byte[] data, bool bigEndian, int count)
        {
            var stream = new MemoryStream(data);
            return Enumerable.Range(0, count).Select(i => BitConverter.ToUInt32(stream.ReadData(bigEndian, new byte[4]), 0)).ToArray();
        }

        public static VisualizerPacket Packet(VisualizationType type, bool bigEndian, byte[] body)
        {
            // The header is 8 bytes: the type, a zero uint, the body length as a ushort and a zero
            // byte.
            var packet = new VisualizerPacket(Of(bigEndian, (byte)type, 0u, (ushort)body.Length, (byte)0), 0, bigEndian);
            packet.SetData(body);
            return packet;
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Checks before sleeping, so a condition that is already true returns at once;
            // otherwise it polls every 20 ms and fails after about 10 seconds, or 500 waits.
            for (int waited = 0; !condition(); waited += 20)
            {
                Assert.True(waited < 10000, "timed out");
                Thread.Sleep(20);
            }
        }

        public static string Settings
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProjectSettings.xml"); }
        }
    }

    class RecordingLog : ILog
    {
        public readonly List<string> Lines = new List<string>();

        /// <summary>
        /// Information and context calls are dropped; only warnings and errors are kept, each with
        /// its prefix.
        /// </summary>
        public void Warning(string format, params object[] args) { Lines.Add("Warning: " + string.Format(format, args)); }
        public void Error(string format, params object[] args) { Lines.Add("Error: " + string.Format(format, args)); }
        public void Information(string format, params object[] args) { }
        public void PushContext(ContextType contextType, string context) { }
        public void PopContext() { }
    }
}
