/*
 * Decodes the last received packet into a list of physical voice records, replaces the stored list
 * with them and raises DataChanged with it. Earlier packets are ignored, and Last throws on an
 * empty sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using rage.ToolLib;
using Visualization.Core;

namespace Visualization.Voices
{
    public class PhysicalVoiceModel : IPhysicalVoiceModel
    {
        private readonly List<PhysicalVoiceData> m_data = new List<PhysicalVoiceData>();

        public event Action<IList<PhysicalVoiceData>> DataChanged
        {
            add { m_dataChanged += value; }
            remove { m_dataChanged -= value; }
        }
        private Action<IList<PhysicalVoiceData>> m_dataChanged;

        public bool Init()
        {
            return true;
        }

        public void Reset()
        {
            m_data.Clear();
            m_dataChanged.Raise(m_data);
        }

        public void Visualize(IEnumerable<VisualizerPacket> packets)
        {
            m_data.Clear();
            CreateData(packets.Last());
            m_dataChanged.Raise(m_data);
        }

        private void CreateData(VisualizerPacket packet)
        {
            Stream stream = packet.Data;

            // Each record is 8 bytes: a 4-byte wave name hash followed by four single-byte fields.
            // For example, a Size of 24 gives three records.
            while (stream.Position < packet.Size)
            {
                var d = new PhysicalVoiceData();
                var temp = new byte[4];
                temp = stream.ReadData(packet.IsBigEndian, temp);
                d.WaveNameHash = BitConverter.ToUInt32(temp, 0);
                d.WaveSlotIndex = (byte) stream.ReadByte();
                d.BucketId = (byte) stream.ReadByte();
                d.VoiceId = (byte) stream.ReadByte();
                d.PhysicalVoiceId = (byte) stream.ReadByte();
                m_data.Add(d);
            }
        }
    }
}
