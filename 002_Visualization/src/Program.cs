/*
 * Runs the live visualizer. It builds the three visualizers and initializes them all; an
 * ApplicationException ends the program with code 1. It then starts a job processor and a network
 * server. Each arriving packet becomes a one-packet job, but only when its type belongs to the
 * visualizer that is active at that moment, and the console loop changes which one that is.
 * Shutdown stops the network, then the processor, then each visualizer.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using rage.ToolLib;
using rage.ToolLib.Networking;
using Visualization.Categories;
using Visualization.Core;
using Visualization.Voices;

namespace Visualization
{
    /// <summary>
    /// Listens for the game and shows what it sends on the console. Each line typed names the
    /// visualizer to show; an empty line or the end of input stops the program.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: Visualization <projectSettings file> <root>");
                return 2;
            }

            var projectSettings = new audProjectSettings(args[0]);
            var config = new AppConfig(ConfigurationManager.AppSettings) { Root = args[1] };
            var repository = new VisualizerRepository(new IVisualizer[]
            {
                new CategoryDataVisualizer(new CategoryDataModel(config)),
                new PhysicalVoiceVisualizer(new PhysicalVoiceModel()),
                new VirtualVoiceVisualizer(new VirtualVoiceModel())
            });
            try
            {
                foreach (IVisualizer visualizer in repository.Visualizers)
                {
                    visualizer.Init();
                }
            }
            catch (ApplicationException e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }

            var processor = new VisualizationProcessor();
            var network = new Network(new Server(IPAddress.Parse(config.Address), config.Port), new NetworkTiming(), projectSettings);
            // The first visualizer in the list, the category one, is shown at start.
            IVisualizer active = repository.Visualizers.First();
            network.Connected += () => Console.WriteLine("Connected");
            network.Disconnected += () => Console.WriteLine("Disconnected");
            network.EndianChanged += () => Console.WriteLine(network.IsBigEndian ? "Big endian" : "Little endian");
            network.DataArrived += () =>
            {
                VisualizerPacket packet = network.Receive();
                // The handler captures active, so a switch made in the console loop changes which
                // packets are kept; packets for other visualizers are dropped, and a null from
                // Receive is ignored.
                if (packet != null && repository.Get(packet.Type) == active)
                {
                    processor.Add(new VisualizationJob(active, new[] { packet }, false));
                }
            };
            processor.Start();
            network.Start();
            Console.WriteLine("Listening on {0}:{1}, showing {2}", config.Address, config.Port, active.Id);

            string line;
            while (!string.IsNullOrEmpty(line = Console.ReadLine()))
            {
                IVisualizer visualizer = repository.Get(line);
                if (visualizer == null)
                {
                    Console.WriteLine("Unknown visualizer: " + line);
                    continue;
                }
                active = visualizer;
                // Queued jobs are cleared before the newly chosen visualizer is reset.
                processor.ClearJobs();
                active.Reset();
            }

            network.Stop();
            processor.Stop();
            foreach (IVisualizer visualizer in repository.Visualizers)
            {
                visualizer.Shutdown();
            }
            return 0;
        }
    }
}
