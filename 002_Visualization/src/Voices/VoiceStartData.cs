/*
 * Holds three unsigned 32-bit counts: wave slots, wave slot table size and virtual voices.
 */
using System;
using rage.ToolLib;

namespace Visualization.Voices
{
    public class VoiceStartData
    {
        public UInt32 NumWaveSlots { get; set; }
        public UInt32 WaveSlotTableSize { get; set; }
        public UInt32 NumVirtualVoices { get; set; }
    }
}
