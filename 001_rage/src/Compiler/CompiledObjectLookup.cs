/*
 * Loads a table that maps offsets in compiled data to object names and answers name lookups by
 * offset. Deserialize appends records to one list, GetNameFromOffset searches that list, and Clear
 * empties it. A second Deserialize without Clear therefore keeps the earlier records.
 */
using rage.ToolLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace rage.Compiler
{
    public interface ICompiledObjectLookup
    {
        void Deserialize(Stream stream, bool isBigEndian);
        string GetNameFromOffset(uint offset);
        void Clear();
    }

    /// <summary>
    /// Reads a UInt32 count, then for each object a UInt32 offset and its zero-terminated ASCII
    /// name. Names are kept only when storeNames is set.
    /// </summary>
    public class CompiledObjectLookup : ICompiledObjectLookup
    {
        private readonly bool m_storeNames;
        private readonly List<CompiledObject> m_objects = new List<CompiledObject>();

        public CompiledObjectLookup(bool storeNames)
        {
            m_storeNames = storeNames;
        }

        public void Deserialize(Stream stream, bool isBigEndian)
        {
            // One four-byte buffer is reused; each value is converted before the next read
            // overwrites it.
            var temp = new byte[4];
            uint count = BitConverter.ToUInt32(stream.ReadData(isBigEndian, temp), 0);
            for (uint i = 0; i < count; ++i)
            {
                var compiledObject = new CompiledObject { Offset = BitConverter.ToUInt32(stream.ReadData(isBigEndian, temp), 0) };
                var name = new StringBuilder();
                // Stops at a zero byte or at end of stream, where ReadByte gives -1, so a
                // truncated name ends without error. Each byte becomes one char.
                for (int c = stream.ReadByte(); c > 0; c = stream.ReadByte())
                {
                    name.Append((char)c);
                }
                // The name bytes are consumed either way to reach the next record; when names are
                // not stored, Name stays null.
                if (m_storeNames)
                {
                    compiledObject.Name = name.ToString();
                }
                m_objects.Add(compiledObject);
            }
        }

        /// <summary>
        /// Null for an unknown offset.
        /// </summary>
        public string GetNameFromOffset(uint offset)
        {
            // Linear search in read order: with duplicate offsets the first record wins, and with
            // storeNames false the result is null even for a known offset.
            CompiledObject compiledObject = m_objects.FirstOrDefault(o => o.Offset == offset);
            return compiledObject == null ? null : compiledObject.Name;
        }

        public void Clear()
        {
            m_objects.Clear();
        }
    }
}
