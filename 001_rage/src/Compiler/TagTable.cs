/*
 * Collects lists of tag hashes for serialization and stores each distinct list once. Add returns
 * the index of a matching list it already holds, or appends the new list with an offset just past
 * the previous list's data, so offsets count tags rather than bytes. Serialize writes a table of
 * offset and length pairs, then every tag value in insertion order, which is what those offsets
 * point into.
 */
using rage.ToolLib;
using rage.ToolLib.Encryption;
using rage.ToolLib.Writer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace rage.Compiler
{
    public class TagTable
    {
        private struct TagListEntry
        {
            /// <summary>
            /// Position of this list's first tag within the concatenated tag data written by
            /// Serialize, counted in tags.
            /// </summary>
            public UInt32 Offset;
            public List<UInt32> tagListData;
        }

        public TagTable()
        {
            Clear();
        }

        /// <summary>
        /// Returns an index into the table, not the offset. Matching is exact and order-sensitive,
        /// so the same tags in a different order become a separate entry. Example: adding lists of
        /// 3 and 2 tags gives offsets 0 and 3, and a third list gets offset 5.
        /// </summary>
        public UInt32 Add(List<uint> hashedAndSortedTags)
        {
            // check for duplicates
            for(int i = 0; i < tagListTable.Count; i++)
            {
                TagListEntry item = tagListTable[i];
                if (compareTagLists(item.tagListData, hashedAndSortedTags))
                {
                    return (UInt32)i;
                }
            }

            TagListEntry newItem;

            if (tagListTable.Any() == false)
            {
                newItem.Offset = 0;
            }
            else
            {
                newItem.Offset = tagListTable.Last().Offset + (UInt32)tagListTable.Last().tagListData.Count;
            }
            newItem.tagListData = hashedAndSortedTags;
            int tagListTableIndex = this.tagListTable.Count;
            this.tagListTable.Add(newItem);
            return (UInt32)tagListTableIndex;
        }

        bool compareTagLists(List<UInt32> tagList1, List<UInt32> tagList2)
        {
            if (tagList1.Count != tagList2.Count)
            {
                return false;
            }

            for (int i = 0; i < tagList1.Count; i++)
            {
                if (tagList1[i] != tagList2[i])
                {
                    return false;
                }
            }

            return true;
        }

        public void Serialize(IWriter output, IEncrypter encrypter = null)
        {
            EncryptionWriter enc = new EncryptionWriter(encrypter, output.IsBigEndian, output.Encoding);
            // write header
            enc.Write((UInt32)this.tagListTable.Count);
            for (int i = 0; i < tagListTable.Count; i++)
            {
                TagListEntry item = tagListTable[i];
                // write offset into the bigList
                enc.Write(item.Offset);
                // size of the tagList on the corresponding offset
                enc.Write(item.tagListData.Count);
            }

            // write the actual tag data
            foreach (TagListEntry item in tagListTable)
            {
                foreach (UInt32 tagData in item.tagListData)
                {
                    enc.Write(tagData);
                }
            }

            output.Write(enc.getOutputData(true), false);
        }

        public void Clear()
        {
            tagListTable = new List<TagListEntry>();
        }

        private List<TagListEntry> tagListTable;
    }
}
