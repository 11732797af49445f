// Stand-in for the outside tool library: a buffer written in one byte order and passed through an
// encrypter on the way out.
using System;
using System.IO;
using System.Text;

namespace rage.ToolLib.Encryption
{
    public interface IEncrypter
    {
        byte[] Encrypt(byte[] data);
    }

    public class EncryptionWriter
    {
        private readonly IEncrypter m_encrypter;
        private readonly bool m_isBigEndian;
        private readonly MemoryStream m_buffer = new MemoryStream();

        /// <summary>
        /// A null encrypter means none.
        /// </summary>
        public EncryptionWriter(IEncrypter encrypter, bool isBigEndian, Encoding encoding)
        {
            m_encrypter = encrypter;
            m_isBigEndian = isBigEndian;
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
            if (flip && m_isBigEndian)
            {
                data = data.Reverse();
            }
            m_buffer.Write(data, 0, data.Length);
        }

        public byte[] getOutputData(bool encrypt)
        {
            byte[] data = m_buffer.ToArray();
            return encrypt && m_encrypter != null ? m_encrypter.Encrypt(data) : data;
        }
    }
}
