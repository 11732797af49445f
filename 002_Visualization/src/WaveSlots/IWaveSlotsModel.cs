/*
 * Contract for a wave slot model with Init, Reset and batch packet visualization, declaring no
 * events.
 */
using System;
using System.Collections.Generic;
using Visualization.Core;

namespace Visualization.WaveSlots
{
    public interface IWaveSlotsModel
    {
        Boolean Init();
        void Reset();
        void Visualize(IEnumerable<VisualizerPacket> packets);
    }
}
