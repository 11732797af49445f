/*
 * Settings for the wave slot model, holding only a settable root.
 */
using System;

namespace Visualization.WaveSlots
{
    public interface IWaveSlotsConfig
    {
        String Root { get; set; }
    }
}
