/*
 * Runs visualization jobs on one background thread. Every 100 ms the thread takes the newest
 * queued job, throws away the older ones and runs it. Add may be called from other threads, so the
 * queue is shared under a lock. ClearJobs stops the thread, empties the queue and starts the
 * thread again.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Visualization.Core
{
    public class VisualizationProcessor : IVisualizationProcessor, IDisposable
    {
        private readonly Queue<VisualizationJob> m_jobQueue;
        private Thread m_workerThread;

        public VisualizationProcessor()
        {
            m_jobQueue = new Queue<VisualizationJob>();
        }

        public void Start()
        {
            if ( m_workerThread == null || !m_workerThread.IsAlive )
            {
                m_workerThread = new Thread( Process );
                m_workerThread.Name = "Visualizer - Processing";
                m_workerThread.IsBackground = true;
                // The queue is passed as the thread argument, which lets Process be static.
                m_workerThread.Start( m_jobQueue );
            }
        }

        public void Add( VisualizationJob job )
        {
            lock ( m_jobQueue )
            {
                m_jobQueue.Enqueue( job );
            }
        }

        public void ClearJobs()
        {
            // The worker is stopped first so it cannot take a job while the queue is being
            // cleared.
            Stop();
            lock ( m_jobQueue )
            {
                m_jobQueue.Clear();
            }
            Start();
        }

        public void Stop()
        {
            if ( m_workerThread != null && m_workerThread.IsAlive )
            {
                m_workerThread.Abort();
                m_workerThread = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private static void Process( object obj )
        {
            var jobQueue = obj as Queue<VisualizationJob>;
            if ( jobQueue != null )
            {
                while ( true )
                {
                    VisualizationJob job = null;
                    lock ( jobQueue )
                    {
                        int numJobs = jobQueue.Count;
                        if ( numJobs > 0 )
                        {
                            // Only process the latest job in the queue and flush everything else
                            for ( ; numJobs > 0; --numJobs )
                            {
                                job = jobQueue.Dequeue();
                            }
                        }
                    }

                    if ( job != null )
                    {
                        // The job runs outside the lock, so Add is not blocked while a visualizer
                        // works.
                        job.Visualizer.Visualize( job.Packets, job.ShouldReset );
                    }

                    Thread.Sleep( 100 );
                }
            }
        }
    }
}
