/*
 * Contract for a visualizer keyed by string in a repository, listing the packet types it handles,
 * with Init, Reset and Shutdown framing its calls to Visualize.
 */
using System;
using System.Collections.Generic;
using rage.ToolLib.Repository;

namespace Visualization.Core
{
    public interface IVisualizer : IRepositoryItem<String>
    {
        IEnumerable<VisualizationType> Types { get; }

        Boolean Init();
        void Reset();
        void Visualize(IEnumerable<VisualizerPacket> packets, Boolean shouldReset);
        void Shutdown();
    }
}
