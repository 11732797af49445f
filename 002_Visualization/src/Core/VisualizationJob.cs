/*
 * Carries a visualizer, the packets it should show and whether it should reset first; all three
 * are fixed at construction.
 */
using System;
using System.Collections.Generic;

namespace Visualization.Core
{
    /// <summary>
    /// Packets for one visualizer to show.
    /// </summary>
    public class VisualizationJob
    {
        public VisualizationJob(IVisualizer visualizer, IEnumerable<VisualizerPacket> packets, Boolean shouldReset)
        {
            Visualizer = visualizer;
            Packets = packets;
            ShouldReset = shouldReset;
        }

        public IVisualizer Visualizer { get; private set; }

        public IEnumerable<VisualizerPacket> Packets { get; private set; }

        /// <summary>
        /// Every job that Program creates sets this to false.
        /// </summary>
        public Boolean ShouldReset { get; private set; }
    }
}
