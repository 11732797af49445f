/*
 * Defines the contract for the main window's model. The model runs in live or replay mode,
 * activates visualizers, saves history, and reports connection, mode and exit changes through
 * events.
 */
using System;
using Visualization.Core;
using rage.ToolLib;

namespace Visualization
{
    public enum AppWindowMode
    {
        Live,
        Replay
    }

    public interface IAppWindowModel : IDisposable
    {
        Boolean RequiresSave { get; }
        event Action<AppWindowMode> ModeChanged;

        event Action<IVisualizer> VisualizerActivated;
        event Action Connected;
        event Action Disconnected;

        event Action Exit;

        Boolean Start();
        Boolean SwitchToReplay(String file);
        void SwitchToLive();
        void ActivateVisualizer(String visualizerId);
        Boolean SaveHistory(String fileName);
        void Stop();
    }
}
