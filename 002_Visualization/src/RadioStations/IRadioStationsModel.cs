/*
 * Contract for a model that decodes one packet at a time into radio station entries and publishes
 * the list through DataChanged.
 */
using System;
using System.Collections.Generic;
using Visualization.Core;

namespace Visualization.RadioStations
{
    public interface IRadioStationsModel
    {
        event Action<IList<RadioStationData>> DataChanged;

        Boolean Init();
        void Reset();
        void Visualize(VisualizerPacket packet);
    }
}
