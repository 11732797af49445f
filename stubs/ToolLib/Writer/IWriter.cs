// Stand-in for the outside tool library: the output writer interface and a writer over a Stream.
using System.IO;
using System.Text;

namespace rage.ToolLib.Writer
{
    public interface IWriter
    {
        bool IsBigEndian { get; }
        Encoding Encoding { get; }
        /// <summary>
        /// flip writes the array in reverse when the writer is big-endian.
        /// </summary>
        void Write(byte[] data, bool flip);
    }

    public class StreamDataWriter : IWriter
    {
        private readonly Stream m_stream;

        public StreamDataWriter(Stream stream, bool isBigEndian, Encoding encoding)
        {
            m_stream = stream;
            IsBigEndian = isBigEndian;
            Encoding = encoding;
        }

        public bool IsBigEndian { get; private set; }

        public Encoding Encoding { get; private set; }

        public void Write(byte[] data, bool flip)
        {
            if (flip && IsBigEndian)
            {
                data = data.Reverse();
            }
            m_stream.Write(data, 0, data.Length);
        }
    }
}
