/*
 * Only property storage; one instance holds one virtual voice record, whose values such as
 * VirtualizationScore, Playtime and State get printed.
 */
using System;

namespace Visualization.Voices
{
    /// <summary>
    /// One virtual voice from a virtual voice packet.
    /// </summary>
    public class VirtualVoiceData
    {
        /// <summary>
        /// Unsigned 64-bit, so scores far beyond the Int32 range, such as 1099511627776 in the
        /// tests, fit.
        /// </summary>
        public UInt64 VirtualizationScore { get; set; }
        /// <summary>
        /// Signed; the tests expect -5 to be shown.
        /// </summary>
        public Int32 Playtime { get; set; }
        public UInt32 State { get; set; }
        public UInt32 WaveNameHash { get; set; }
        public Single SourceEffectWetMix { get; set; }
        public Single SourceEffecDryMix { get; set; }
        public Single RequestedVolume { get; set; }
        public Single PostSubmixVolume { get; set; }
        public UInt16 GroupId { get; set; }
        public Byte WaveSlotIndex { get; set; }
        public Byte BucketId { get; set; }
        public Byte VoiceId { get; set; }
        public Boolean NeedsSampleData { get; set; }
        public Boolean ShouldControlSubmix { get; set; }
        public Boolean HasEffectChain { get; set; }
    }
}
