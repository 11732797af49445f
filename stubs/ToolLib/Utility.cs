// Stand-in for the outside tool library: stream, byte and delegate helpers.
using System;
using System.IO;

namespace rage.ToolLib
{
    public static class Utility
    {
        /// <summary>
        /// Fills the buffer from the stream and puts the sender's byte order right for BitConverter.
        /// </summary>
        public static byte[] ReadData(this Stream stream, bool isBigEndian, byte[] buffer)
        {
            int total = 0, read;
            while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += read;
            }
            if (isBigEndian == BitConverter.IsLittleEndian)
            {
                Array.Reverse(buffer);
            }
            return buffer;
        }

        /// <summary>
        /// Returns a reversed copy.
        /// </summary>
        public static byte[] Reverse(this byte[] data)
        {
            var reversed = (byte[])data.Clone();
            Array.Reverse(reversed);
            return reversed;
        }

        public static void Raise(this Action action)
        {
            if (action != null)
            {
                action();
            }
        }

        public static void Raise<T>(this Action<T> action, T arg)
        {
            if (action != null)
            {
                action(arg);
            }
        }
    }
}
