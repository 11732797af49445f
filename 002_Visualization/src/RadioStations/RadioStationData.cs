/*
 * Holds one radio station's current track name, state text and play time.
 */
using System;

namespace Visualization.RadioStations
{
    public class RadioStationData
    {
        public String CurrentTrack { get; set; }

        public String State { get; set; }

        public TimeSpan PlayTime { get; set; }
    }
}
