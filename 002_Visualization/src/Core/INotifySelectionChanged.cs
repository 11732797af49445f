/*
 * Contract for views that emit selection changes as typed outgoing byte payloads with a length.
 */
using System;

namespace Visualization.Core
{
    public interface INotifySelectionChanged
    {
        Boolean OutgoingDataIsBigEndian { set; }

        event Action<VisualizationType, Byte[], UInt16> SelectionChanged;
    }
}
