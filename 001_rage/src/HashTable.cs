/*
 * Keeps one string per nonzero hash and serializes them as a lookup table. Add keeps the first
 * string seen for a hash and logs a warning when a later string for it differs other than by case.
 * Serialize writes the version and entry count, then each hash with the byte offset of its string,
 * sorted ascending by hash, then the strings as zero-terminated ASCII in that same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using rage.Compiler;
using rage.Fields;
using rage.ToolLib;
using rage.ToolLib.Encryption;
using rage.ToolLib.Logging;
using rage.ToolLib.Writer;
using rage.Transform;
using rage.Types;

namespace rage
{
    public class HashTable
    {
        public HashTable()
        {
            Clear();
        }

        public UInt32 Add(UInt32 key, string value, ILog log)
        {
            if (key == 0)
            {
                throw new ArgumentException("hash should not be 0");
            }
            if (!hashLookup.ContainsKey(key))
            {
                hashLookup.Add(key, value);
            }
            else
            {
                // check if the hashes are actually the same value
                if (hashLookup[key].ToUpper() != value.ToUpper())
                {
                    log.Warning("Hash collision for hash " + key + " detected. (" + value + " and " + hashLookup[key] + ")");
                }
            }

            return key;
        }

        public void Serialize(IWriter output, UInt32 version, IEncrypter encrypter = null)
        {
            EncryptionWriter enc = new EncryptionWriter(encrypter, output.IsBigEndian, output.Encoding);
            // write header
            enc.Write(version);
            enc.Write(this.hashLookup.Count);
            // Offsets are byte positions within the string block. Each string takes its ASCII
            // length plus one terminator byte, so "ab" at offset 0 puts the next string at 3.
            UInt32 hashDataOffset = 0;
            List<uint> keys = hashLookup.Keys.ToList();
            keys.Sort();
            // write hash id and offset into string table (in ascending order)
            foreach (var key in keys)
            {
                enc.Write(key);
                enc.Write(hashDataOffset);
                UInt32 strDataLen = (uint)Encoding.ASCII.GetBytes(hashLookup[key]).Length;
                hashDataOffset += strDataLen + 1;
            }
            // write data as ascii including zero termination
            foreach (var key in keys)
            {
                byte[] strBuf = Encoding.ASCII.GetBytes(hashLookup[key]);
                // The extra element stays zero and is the terminator counted in the offsets above.
                byte[] strDataBuf = new byte[strBuf.Length + 1];
                System.Buffer.BlockCopy(strBuf, 0, strDataBuf, 0, strBuf.Length);
                enc.Write(strDataBuf, false);
            }
            output.Write(enc.getOutputData(true), false);
        }

        public void Clear()
        {
            hashLookup = new Dictionary<uint, string>();
        }

        private Dictionary<uint, string> hashLookup;
    }
}
