/*
 * Enumerates the packet types exchanged with the runtime, stored in a single byte and grouped by
 * area: connection housekeeping, category data, entities, voices, radio stations and wave slot
 * loading.
 */
using System;

namespace Visualization.Core
{
    [Flags]
    public enum VisualizationType : Byte
    {
        Ping = 0,
        MessageReceipt = 1,
        SetRuntimePlatform = 2,

        ResolvedCategoryData = 3,

        AddEntity = 4,
        RemoveEntity = 5,
        EntitySelected = 6,

        VoiceStart = 7,
        VirtualVoiceData = 8,
        PhysicalVoiceData = 9,

        RadioStationData = 10,

        WaveSlotLoadRequested = 11,
        WaveSlotLoadCompleted = 12,
        WaveSlotLoadDenied = 13,

        /// <summary>
        /// Marks a packet type to drop.
        /// </summary>
        Invalid = 0xFF,
    }
}
