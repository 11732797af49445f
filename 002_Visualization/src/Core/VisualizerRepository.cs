/*
 * Holds the given visualizers in a repository keyed by string id. A visualizer can be found either
 * by that id or by a VisualizationType it lists in Types.
 */
using System;
using System.Collections.Generic;
using rage.ToolLib.Repository;

namespace Visualization.Core
{
    public class VisualizerRepository : IVisualizerRepository
    {
        private readonly IRepository<string, IVisualizer> m_visualizers;

        public VisualizerRepository(IEnumerable<IVisualizer> visualizers)
        {
            if (visualizers == null) throw new ArgumentNullException("visualizers");

            m_visualizers = new Repository<string, IVisualizer>();
            foreach (IVisualizer visualizer in visualizers)
            {
                m_visualizers.Add(visualizer);
            }
        }

        public IEnumerable<IVisualizer> Visualizers
        {
            get { return m_visualizers.Items; }
        }

        public IVisualizer Get(string id)
        {
            IVisualizer visualizer;
            // The success flag is ignored, and whatever value TryGetItem leaves in the out
            // argument is returned.
            m_visualizers.TryGetItem(id, out visualizer);
            return visualizer;
        }

        /// <summary>
        /// Returns the first visualizer in Items order that lists the type, or null if none does.
        /// </summary>
        public IVisualizer Get(VisualizationType type)
        {
            foreach (IVisualizer visualizer in Visualizers)
            {
                foreach (VisualizationType visualizerType in visualizer.Types)
                {
                    if (visualizerType == type)
                    {
                        return visualizer;
                    }
                }
            }

            return null;
        }
    }
}
