/*
 * Contract for a model that decodes packets into virtual voice records and publishes the list
 * through DataChanged; VirtualVoiceModel implements it.
 */
using System;
using System.Collections.Generic;
using Visualization.Core;

namespace Visualization.Voices
{
    public interface IVirtualVoiceModel
    {
        event Action<IList<VirtualVoiceData>> DataChanged;

        Boolean Init();
        void Reset();
        void Visualize(IEnumerable<VisualizerPacket> packets);
    }
}
