/*
 * Settings for the radio station model, holding only a settable root.
 */
using System;

namespace Visualization.RadioStations
{
    public interface IRadioStationsConfig
    {
        String Root { get; set; }
    }
}
