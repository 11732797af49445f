/*
 * Contract for a model that decodes packets into physical voice records and publishes the list
 * through DataChanged.
 */
using System;
using System.Collections.Generic;
using Visualization.Core;

namespace Visualization.Voices
{
    public interface IPhysicalVoiceModel
    {
        event Action<IList<PhysicalVoiceData>> DataChanged;

        Boolean Init();
        void Reset();
        void Visualize(IEnumerable<VisualizerPacket> packets);
    }
}
