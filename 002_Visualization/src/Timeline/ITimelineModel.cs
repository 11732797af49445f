/*
 * Contract for a timeline with start, current and end times, each settable and each raising its
 * own change event; ResetModel takes a new end time, and the Reset event signals a reset.
 */
using System;

namespace Visualization.Timeline
{
    public interface ITimelineModel
    {
        TimeSpan StartTime { get; set; }
        TimeSpan CurrentTime { get; set; }
        TimeSpan EndTime { get; set; }

        event Action<TimeSpan> StartTimeChanged;
        event Action<TimeSpan> CurrentTimeChanged;
        event Action<TimeSpan> EndTimeChanged;
        event Action Reset;

        void ResetModel(TimeSpan endTime);
    }
}
