// Stand-in for the outside tool library: a buffer written in one byte order and passed through an
// encrypter on the way out.
using System;
using System.IO;
using System.Text;
using rage.ToolLib.Writer;

namespace rage.ToolLib.Encryption
{
    public interface IEncrypter
    {
        byte[] Encrypt(byte[] data);
    }

    public class EncryptionWriter
    {
        private readonly IEncrypter m_encrypter;
        private readonly MemoryStream m_buffer = new MemoryStream();
        private readonly IWriter m_writer;

        /// <summary>
        /// A null encrypter means none.
        /// </summary>
        public EncryptionWriter(IEncrypter encrypter, bool isBigEndian, Encoding encoding)
        {
            m_encrypter = encrypter;
            m_writer = new StreamDataWriter(m_buffer, isBigEndian, encoding);
        }

        public void Write(UInt32 value)
        {
            Write(BitConverter.GetBytes(value), true);
        }

        public void Write(Int32 value)
        {
            Write(BitConverter.GetBytes(value), true);
        }

        /// <summary>
        /// flip writes the array in reverse when the writer is big-endian.
        /// </summary>
        public void Write(byte[] data, bool flip)
        {
            m_writer.Write(data, flip);
        }

        public byte[] getOutputData(bool encrypt)
        {
            byte[] data = m_buffer.ToArray();
            return encrypt && m_encrypter != null ? m_encrypter.Encrypt(data) : data;
        }
    }
}
