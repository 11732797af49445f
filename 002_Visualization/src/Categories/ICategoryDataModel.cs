/*
 * Contract for a model that turns packets into a category tree and announces each new tree through
 * DataChanged.
 */
using System;
using System.Collections.Generic;
using Visualization.Core;
using rage.ToolLib.DataStructures;

namespace Visualization.Categories
{
    public interface ICategoryDataModel
    {
        event Action<Tree<CategoryData>> DataChanged;

        Boolean Init();
        void Reset();
        void Visualize(IEnumerable<VisualizerPacket> packets);
    }
}
