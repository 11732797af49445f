/*
 * Contract for a worker that is started, fed visualization jobs, has its pending jobs cleared and
 * is stopped.
 */
using System;

namespace Visualization.Core
{
    public interface IVisualizationProcessor : IDisposable
    {
        void Start();
        void Add(VisualizationJob job);
        void ClearJobs();
        void Stop();
    }
}
