using System;
using System.Collections.Generic;

namespace Visualization.Core
{
    /// <summary>
    /// A visualizer that hands Init, Reset and Visualize on to its model, resetting it first when
    /// a job asks. The console views hold nothing to release on Shutdown.
    /// </summary>
    public class ModelVisualizer : IVisualizer
    {
        private readonly Func<Boolean> m_init;
        private readonly Action m_reset;
        private readonly Action<IEnumerable<VisualizerPacket>> m_visualize;

        public ModelVisualizer(String id, VisualizationType type, Func<Boolean> init, Action reset, Action<IEnumerable<VisualizerPacket>> visualize)
        {
            Id = id;
            Types = new[] { type };
            m_init = init;
            m_reset = reset;
            m_visualize = visualize;
        }

        public String Id { get; private set; }

        public IEnumerable<VisualizationType> Types { get; private set; }

        public Boolean Init()
        {
            return m_init();
        }

        public void Reset()
        {
            m_reset();
        }

        public void Visualize(IEnumerable<VisualizerPacket> packets, Boolean shouldReset)
        {
            if (shouldReset)
            {
                Reset();
            }
            m_visualize(packets);
        }

        public void Shutdown()
        {
        }
    }
}
