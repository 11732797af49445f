using System;

namespace Visualization.Voices
{
    /// <summary>
    /// One physical voice from a physical voice packet.
    /// </summary>
    public class PhysicalVoiceData
    {
        public UInt32 WaveNameHash { get; set; }
        public Byte WaveSlotIndex { get; set; }
        public Byte BucketId { get; set; }
        public Byte VoiceId { get; set; }
        public Byte PhysicalVoiceId { get; set; }
    }
}
