/*
 * Contract for a model that turns packets into a list of entities, with a reset flag, and
 * publishes it through DataChanged.
 */
using System;
using System.Collections.Generic;
using Visualization.Core;

namespace Visualization.Entities
{
    public interface IEntityModel
    {
        event Action<List<EntityData>> DataChanged;

        Boolean Init();
        void Reset();
        void Visualize(IEnumerable<VisualizerPacket> packets, Boolean shouldReset);
    }
}
