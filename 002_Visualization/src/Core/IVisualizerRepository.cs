/*
 * Contract for looking up visualizers either by string id or by a packet type they handle.
 */
using System;
using System.Collections.Generic;

namespace Visualization.Core
{
    public interface IVisualizerRepository
    {
        IEnumerable<IVisualizer> Visualizers { get; }

        IVisualizer Get(String id);
        IVisualizer Get(VisualizationType type);
    }
}
