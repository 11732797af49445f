using System;
using System.IO;

namespace Visualization.Core
{
    /// <summary>
    /// One packet from the game: an 8-byte header (type at byte 0, timestamp at 1-4, body length at
    /// 5-6, in the sender's byte order) and its body.
    /// </summary>
    public class VisualizerPacket
    {
        public const int PacketHeaderSize = 8;

        private byte[] m_data = new byte[0];

        public VisualizerPacket(byte[] header, int offset, bool isBigEndian)
        {
            Type = (VisualizationType)header[offset];
            Size = isBigEndian
                ? (ushort)(header[offset + 5] << 8 | header[offset + 6])
                : (ushort)(header[offset + 6] << 8 | header[offset + 5]);
            IsBigEndian = isBigEndian;
        }

        public VisualizationType Type { get; private set; }

        public UInt16 Size { get; private set; }

        public Boolean IsBigEndian { get; private set; }

        public void SetData(byte[] data)
        {
            m_data = data;
        }

        /// <summary>
        /// A fresh stream over the body on each get, so a packet can be shown again.
        /// </summary>
        public Stream Data
        {
            get { return new MemoryStream(m_data, false); }
        }
    }
}
