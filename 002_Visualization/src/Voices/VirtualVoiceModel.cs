/*
 * Decodes virtual voice records from the newest packet of a batch and publishes them. CreateData
 * reads fixed-layout records from the packet stream until its position reaches the packet size,
 * appending each record to one list. Reset and Visualize both clear that list first, and
 * DataChanged is raised with the list after each of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Visualization.Core;
using rage.ToolLib;

namespace Visualization.Voices
{
    public class VirtualVoiceModel : IVirtualVoiceModel
    {
        public event Action<IList<VirtualVoiceData>> DataChanged;

        public bool Init()
        {
            return true;
        }

        public void Reset()
        {
            m_data.Clear();
            DataChanged.Raise(m_data);
        }

        /// <summary>
        /// Earlier packets in the batch are skipped, so the list reflects only the last one; an
        /// empty sequence makes Last throw after the list has already been cleared.
        /// </summary>
        public void Visualize(IEnumerable<VisualizerPacket> packets)
        {
            m_data.Clear();
            CreateData(packets.Last());
            DataChanged.Raise(m_data);
        }

        private void CreateData(VisualizerPacket packet)
        {
            Stream stream = packet.Data;
            // Each record takes 42 bytes: 8 for the score, seven 4-byte fields, 2 for the group id
            // and four single bytes, so a Size of 84 read from position 0 yields two records.
            while (stream.Position < packet.Size)
            {
                VirtualVoiceData data = new VirtualVoiceData();

                // A new buffer is allocated only when the field width changes, and every read
                // passes the packet's endianness flag to ReadData.
                byte[] buffer = new byte[sizeof(UInt64)];
                buffer = Utility.ReadData(stream, packet.IsBigEndian, buffer);
                data.VirtualizationScore = BitConverter.ToUInt64(buffer, 0);

                buffer = new byte[sizeof(Int32)];
                buffer = Utility.ReadData(stream, packet.IsBigEndian, buffer);
                data.Playtime = BitConverter.ToInt32(buffer, 0);

                buffer = Utility.ReadData(stream, packet.IsBigEndian, buffer);
                data.State = BitConverter.ToUInt32(buffer, 0);

                buffer = Utility.ReadData(stream, packet.IsBigEndian, buffer);
                data.WaveNameHash = BitConverter.ToUInt32(buffer, 0);

                buffer = Utility.ReadData(stream, packet.IsBigEndian, buffer);
                data.SourceEffectWetMix = BitConverter.ToSingle(buffer, 0);

                buffer = Utility.ReadData(stream, packet.IsBigEndian, buffer);
                data.SourceEffecDryMix = BitConverter.ToSingle(buffer, 0);

                buffer = Utility.ReadData(stream, packet.IsBigEndian, buffer);
                data.RequestedVolume = BitConverter.ToSingle(buffer, 0);
                
                buffer = Utility.ReadData(stream, packet.IsBigEndian, buffer);
                data.PostSubmixVolume = BitConverter.ToSingle(buffer, 0);

                buffer = new byte[sizeof(UInt16)];
                buffer = Utility.ReadData(stream, packet.IsBigEndian, buffer);
                data.GroupId = BitConverter.ToUInt16(buffer, 0);

                data.WaveSlotIndex = (Byte)stream.ReadByte();
                data.BucketId = (Byte)stream.ReadByte();
                data.VoiceId = (Byte)stream.ReadByte();

                //pack booleans together to save data being packed out
                Byte bools = (Byte)stream.ReadByte();
                // Bits 0 to 2 hold the three flags; for example, 0x05 sets NeedsSampleData and
                // HasEffectChain and leaves ShouldControlSubmix false.
                data.NeedsSampleData = ((bools & (1 << 0)) != 0);
                data.ShouldControlSubmix = ((bools & (1 << 1)) != 0);
                data.HasEffectChain = ((bools & (1 << 2)) != 0);

                m_data.Add(data);
            }
        }

        private readonly List<VirtualVoiceData> m_data = new List<VirtualVoiceData>();
    }
}
