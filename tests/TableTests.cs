/*
 * Checks the binary tables the compiler writes and the lookup that reads names back. TagTable
 * gives each distinct tag list one index and serializes a count, offset and length pairs, then the
 * flattened tags. HashTable keeps one name per key and writes sorted keys with offsets into a
 * string block. Each serialization test runs in both byte orders: Write captures a
 * StreamDataWriter's output in memory, and Bytes.UInts reads the 32-bit words back in the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using rage;
using rage.Compiler;
using rage.ToolLib.Encryption;
using rage.ToolLib.Writer;
using Xunit;

namespace Tests
{
    public class TableTests
    {
        /// <summary>
        /// Reversing the bytes makes the encrypter's effect visible, and the plain output can be
        /// reversed to predict it.
        /// </summary>
        class ReversingEncrypter : IEncrypter
        {
            public byte[] Encrypt(byte[] data) { return data.Reverse().ToArray(); }
        }

        /// <summary>
        /// The writer uses ASCII for text, which is why string blocks in the output can be compared
        /// as ASCII. MemoryStream.ToArray returns every byte written, whatever the stream position.
        /// </summary>
        static byte[] Write(Action<IWriter> serialize, bool bigEndian)
        {
            var stream = new MemoryStream();
            serialize(new StreamDataWriter(stream, bigEndian, Encoding.ASCII));
            return stream.ToArray();
        }

        [Fact]
        public void TagTableGivesARepeatedListTheFirstIndex()
        {
            var table = new TagTable();
            Assert.Equal(0u, table.Add(new List<uint> { 1, 2 }));
            // The same numbers in another order get a new index, so lists are matched by order and
            // not as sets.
            Assert.Equal(1u, table.Add(new List<uint> { 2, 1 }));
            // A repeat of the first list returns its index 0 and adds no third entry.
            Assert.Equal(0u, table.Add(new List<uint> { 1, 2 }));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TagTableSerializesCountOffsetsAndTags(bool bigEndian)
        {
            var table = new TagTable();
            table.Add(new List<uint> { 10, 20, 30 });
            table.Add(new List<uint> { 40, 50 });
            table.Add(new List<uint> { 60 });
            byte[] data = Write(writer => table.Serialize(writer), bigEndian);
            // Traced: count 3, then one offset and length pair per list, (0,3), (3,2) and (5,1),
            // with offsets counted in tags, then all six tags, for 13 words in all.
            Assert.Equal(new uint[] { 3, 0, 3, 3, 2, 5, 1, 10, 20, 30, 40, 50, 60 }, Bytes.UInts(data, bigEndian, 13));
            Assert.Equal(13 * 4, data.Length);
        }

        [Fact]
        public void TagTableAppliesTheEncrypter()
        {
            var table = new TagTable();
            table.Add(new List<uint> { 7 });
            // The encrypter is applied to the whole serialized block, so the encrypted bytes equal
            // the plain bytes reversed.
            Assert.Equal(Write(writer => table.Serialize(writer), false).Reverse(), Write(writer => table.Serialize(writer, new ReversingEncrypter()), false));
        }

        [Fact]
        public void HashTableRejectsKeyZero()
        {
            Assert.Throws<ArgumentException>(() => new HashTable().Add(0, "a", new RecordingLog()));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void HashTableKeepsTheFirstNameAndSerializesSortedKeys(bool bigEndian)
        {
            var log = new RecordingLog();
            var table = new HashTable();
            table.Add(9, "cde", log);
            table.Add(3, "ab", log);
            // A name that differs only in case raises no warning, while "xy" under the same key
            // logs exactly one collision warning. The first name "ab" is the one kept.
            table.Add(3, "AB", log);
            Assert.Empty(log.Lines);
            table.Add(3, "xy", log);
            Assert.Contains("Warning: Hash collision for hash 3", log.Lines.Single());

            byte[] data = Write(writer => table.Serialize(writer, 7), bigEndian);
            // Traced: 7 is the value passed to Serialize, 2 is the key count, then key 3 at string
            // offset 0 and key 9 at offset 3 (after "ab\0"). The keys come out sorted even though
            // 9 was added first.
            Assert.Equal(new uint[] { 7, 2, 3, 0, 9, 3 }, Bytes.UInts(data, bigEndian, 6));
            // The string block starts at byte 24, after the six 4-byte words.
            Assert.Equal("ab\0cde\0", Encoding.ASCII.GetString(data, 24, data.Length - 24));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CompiledObjectLookupFindsNamesByOffset(bool bigEndian)
        {
            var lookup = new CompiledObjectLookup(true);
            // The stream holds a count of 2, then offset and name pairs.
            lookup.Deserialize(new MemoryStream(Bytes.Of(bigEndian, 2u, 16u, "MASTER", 40u, "MUSIC")), bigEndian);
            Assert.Equal("MASTER", lookup.GetNameFromOffset(16));
            Assert.Equal("MUSIC", lookup.GetNameFromOffset(40));
            // Only an exact offset matches. 17 falls inside MASTER's entry but still gives null.
            Assert.Null(lookup.GetNameFromOffset(17));
        }
    }
}
