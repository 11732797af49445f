/*
 * Contract for a model that decodes a single packet into one voice start record and publishes it.
 */
using System;
using Visualization.Core;

namespace Visualization.Voices
{
    public interface IVoiceStartModel
    {
        event Action<VoiceStartData> DataChanged;

        void Reset();
        void Visualize(VisualizerPacket packet);
    }
}
