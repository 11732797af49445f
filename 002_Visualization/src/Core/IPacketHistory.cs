/*
 * Contract for a store of received packets with an end time, which can be appended to, cleared,
 * enumerated whole or queried between two times.
 */
using System;
using System.Collections.Generic;

namespace Visualization.Core
{
    public interface IPacketHistory
    {
        Boolean IsEmpty { get; }
        TimeSpan EndTime { get; }

        IEnumerable<VisualizerPacket> Packets { get; }

        IEnumerable<VisualizerPacket> GetPacketsBetween(TimeSpan start, TimeSpan end);

        void Add(VisualizerPacket packet);
        void Clear();
    }
}
