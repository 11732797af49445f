/*
 * Exercises the visualization tool against a fake game on loopback TCP, plus its job processor,
 * visualizer lookup and data models. Frames here have an 8-byte header: a type byte, a 32-bit
 * word, a 16-bit body size and a zero byte, followed by the body. The platform tag the game sends
 * first sets the byte order used for its later frames. Category tests write an XML hierarchy and a
 * binary name table to a new temporary folder, and load them through an AppConfig.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using rage.ToolLib;
using rage.ToolLib.DataStructures;
using rage.ToolLib.Networking;
using Visualization;
using Visualization.Categories;
using Visualization.Core;
using Visualization.Voices;
using Xunit;

namespace Tests
{
    public class VisualizationTests
    {
        /// <summary>
        /// Records every packet batch it is handed. The lock is needed because the processor calls
        /// Visualize on its own thread while the test reads Shown.
        /// </summary>
        class Visualizer : IVisualizer
        {
            public string Id { get; set; }
            public IEnumerable<VisualizationType> Types { get; set; }
            public readonly List<IEnumerable<VisualizerPacket>> Shown = new List<IEnumerable<VisualizerPacket>>();
            public bool Init() { return true; }
            public void Reset() { }
            public void Visualize(IEnumerable<VisualizerPacket> packets, bool shouldReset) { lock (Shown) Shown.Add(packets); }
            public void Shutdown() { }
        }

        /// <summary>
        /// Port 0 lets the system choose a free port, which is released again so the server can
        /// bind it.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static byte[] Read(NetworkStream stream, int count)
        {
            var data = new byte[count];
            // NetworkStream.Read may return fewer bytes than asked for, so this loops until count
            // bytes have arrived. The 10-second ReadTimeout set in NamePlatform makes a stalled
            // read throw rather than hang.
            for (int total = 0; total < count; )
            {
                total += stream.Read(data, total, count - total);
            }
            return data;
        }

        /// <summary>
        /// Names the game's platform with a little-endian header and takes the receipt.
        /// </summary>
        static NetworkStream NamePlatform(TcpClient game, string tag)
        {
            NetworkStream stream = game.GetStream();
            stream.ReadTimeout = 10000;
            // The platform frame is always written little-endian, since the byte order is not
            // known until the tag is read. The 16-bit size field holds the tag length and the
            // ASCII tag is the body.
            byte[] platform = Bytes.Of(false, (byte)VisualizationType.SetRuntimePlatform, 0u, (ushort)tag.Length, (byte)0).Concat(Encoding.ASCII.GetBytes(tag)).ToArray();
            stream.Write(platform, 0, platform.Length);
            // The reply is a bare 8-byte header whose type byte must be MessageReceipt.
            Assert.Equal((byte)VisualizationType.MessageReceipt, Read(stream, 8)[0]);
            return stream;
        }

        [Fact]
        public void NetworkTalksToTheGame()
        {
            // The counters are bumped by network event handlers and polled through WaitFor.
            int port = FreePort(), connected = 0, endianChanged = 0, disconnected = 0, arrived = 0;
            var network = new Network(new Server(IPAddress.Loopback, port), new NetworkTiming(), new audProjectSettings(Bytes.Settings));
            network.Connected += () => ++connected;
            network.EndianChanged += () => ++endianChanged;
            network.Disconnected += () => ++disconnected;
            network.DataArrived += () => ++arrived;
            network.Start();
            var game = new TcpClient("127.0.0.1", port);
            // The server accepts the connection asynchronously, so sending waits until IsConnected
            // is true.
            Bytes.WaitFor(() => network.IsConnected);

            NetworkStream stream = NamePlatform(game, "PPC");
            // The "PPC" tag switches the connection to big-endian and raises EndianChanged exactly
            // once.
            Assert.True(network.IsBigEndian);
            Assert.Equal(1, endianChanged);

            // The body's last byte arrives after a poll has read the header.
            byte[] data = Bytes.Of(true, (byte)VisualizationType.PhysicalVoiceData, 5u, (ushort)2, (byte)0, (byte)7, (byte)9);
            // All but the last body byte are sent, and the pause lets a poll read the header while
            // the body is still short. No packet may be raised until the final byte arrives.
            stream.Write(data, 0, data.Length - 1);
            System.Threading.Thread.Sleep(300);
            stream.Write(data, data.Length - 1, 1);
            Bytes.WaitFor(() => arrived == 1);
            VisualizerPacket packet = network.Receive();
            Assert.Equal(new object[] { VisualizationType.PhysicalVoiceData, (ushort)2, true }, new object[] { packet.Type, packet.Size, packet.IsBigEndian });
            Assert.Equal(new byte[] { 7, 9 }, ((MemoryStream)packet.Data).ToArray());
            // The single packet has been taken, so a second Receive finds nothing queued and gives
            // null.
            Assert.Null(network.Receive());

            network.Send(VisualizationType.EntitySelected, new byte[] { 4, 5, 6 }, 2);
            byte[] sent = Read(stream, 10);
            // Traced: type byte 6 first, then the size 2 written big-endian as bytes 0 and 2 at
            // positions 5 and 6. Only the first 2 of the 3 payload bytes (4 and 5) are sent after
            // the 8-byte header.
            Assert.Equal(new byte[] { 6, 0, 2, 4, 5 }, new[] { sent[0], sent[5], sent[6], sent[8], sent[9] });
            // Asking to send 2 bytes from a 1-byte array is rejected.
            Assert.Throws<ArgumentException>(() => network.Send(VisualizationType.EntitySelected, new byte[1], 2));

            game.Close();
            Bytes.WaitFor(() => disconnected == 1);
            // The first game raised Connected only once over its whole session.
            Assert.Equal(1, connected);

            // After a big-endian game leaves, the next game's little-endian header is read.
            Assert.False(network.IsBigEndian);
            // Disconnecting restores little-endian, and that change is the second EndianChanged.
            Assert.Equal(2, endianChanged);
            game = new TcpClient("127.0.0.1", port);
            stream = NamePlatform(game, "PC");
            Assert.False(network.IsBigEndian);
            data = Bytes.Of(false, (byte)VisualizationType.PhysicalVoiceData, 5u, (ushort)1, (byte)0, (byte)7);
            stream.Write(data, 0, data.Length);
            Bytes.WaitFor(() => arrived == 2);
            // The second game named "PC", so its packet arrives flagged little-endian.
            Assert.False(network.Receive().IsBigEndian);
            game.Close();
            Bytes.WaitFor(() => disconnected == 2);
            network.Stop();
            // After Stop the port no longer accepts connections.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port));
        }

        [Fact]
        public void ProcessorShowsOnlyTheLatestJobAndClearJobsDropsQueuedOnes()
        {
            var visualizer = new Visualizer();
            var processor = new VisualizationProcessor();
            // Jobs carry arrays of 0, 1 and 2 packets, so Assert.Same can tell which job reached
            // the visualizer.
            var jobs = Enumerable.Range(0, 3).Select(i => new VisualizationJob(visualizer, new VisualizerPacket[i], false)).ToList();
            jobs.ForEach(processor.Add);
            processor.Start();
            Bytes.WaitFor(() => visualizer.Shown.Count > 0);
            System.Threading.Thread.Sleep(300);
            // All three jobs were queued before Start, but only the last was shown. The pause
            // gives any other job time to appear, which Single would then catch.
            Assert.Same(jobs[2].Packets, visualizer.Shown.Single());

            processor.Stop();
            processor.Add(jobs[0]);
            processor.ClearJobs();
            System.Threading.Thread.Sleep(300);
            processor.Stop();
            // The job added after Stop and then cleared never reaches the visualizer, and a second
            // Stop is accepted.
            Assert.Single(visualizer.Shown);
        }

        [Fact]
        public void RepositoryFindsVisualizersByIdAndType()
        {
            var voices = new Visualizer { Id = "Voices", Types = new[] { VisualizationType.VoiceStart, VisualizationType.VirtualVoiceData } };
            var repository = new VisualizerRepository(new[] { new Visualizer { Id = "Categories", Types = new[] { VisualizationType.ResolvedCategoryData } }, voices });
            Assert.Same(voices, repository.Get("Voices"));
            // A visualizer is found by its Id or by any one of its Types. An unknown id or type
            // gives null.
            Assert.Same(voices, repository.Get(VisualizationType.VirtualVoiceData));
            Assert.Null(repository.Get("Entities"));
            Assert.Null(repository.Get(VisualizationType.AddEntity));
        }

        public static AppConfig WriteCategoryFiles(string categories)
        {
            // A GUID folder keeps each run's files separate. The trailing separator is there
            // because file paths are built with +.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(root);
            File.WriteAllText(root + "categories.xml", "<Objects>" + categories + "</Objects>");
            // Ends like the lookup stream in the table tests: a count of 3, then offsets 8, 20 and
            // 30 naming BASE, MUSIC and SFX.
            File.WriteAllBytes(root + "categories.dat", Bytes.Of(true, 0u, 4u, 0u, 2u, (ushort)0, 3u, 8u, "BASE", 20u, "MUSIC", 30u, "SFX"));
            // IsBigEndian is set to true to match the big-endian name table written above.
            var settings = new NameValueCollection { { "CategoryDataFile", "categories.xml" }, { "CategoryMetaDataFile", "categories.dat" }, { "IsBigEndian", "true" } };
            return new AppConfig(settings) { Root = root };
        }

        public const string Categories = "<Category name='BASE'><CategoryRef><CategoryId>MUSIC</CategoryId></CategoryRef><CategoryRef><CategoryId>SFX</CategoryId></CategoryRef></Category><Category name='MUSIC'/><Category name='SFX'/>";

        public static byte[] CategoryBody(bool bigEndian)
        {
            // The body gives a count of 3, then one name offset per record in record order: BASE,
            // SFX, MUSIC.
            var values = new List<object> { (ushort)3, 8u, 30u, 20u };
            for (int i = 0; i < 3; ++i)
            {
                // Each record has seven floats, a short and two ushorts. i changes the first
                // float, the seventh float, the short and the last ushort, so every record can be
                // recognized.
                values.AddRange(new object[] { 1f + i, 2f, 3f, 4f, 5f, 6f, 7f + i, (short)(-100 * i), (ushort)8000, (ushort)(10 + i) });
            }
            return Bytes.Of(bigEndian, values.ToArray());
        }

        [Fact]
        public void CategoryModelBuildsTheTreeFromAPacket()
        {
            var model = new CategoryDataModel(WriteCategoryFiles(Categories));
            Tree<CategoryData> tree = null;
            model.DataChanged += data => tree = data;
            Assert.True(model.Init());
            // The packet body is little-endian although the name table is big-endian, so the
            // packet's own flag governs how its body is read.
            model.Visualize(new[] { Bytes.Packet(VisualizationType.ResolvedCategoryData, false, CategoryBody(false)) });

            Assert.Equal("BASE", tree.Root.Data.Name);
            // Children follow the XML CategoryRef order, MUSIC then SFX, and not the packet's
            // record order.
            Assert.Equal(new[] { "MUSIC", "SFX" }, tree.Root.Children.Select(child => child.Data.Name));
            CategoryData sfx = tree.Root.Children[1].Data;
            // SFX is offset 30, the second record (i = 1). Traced: volume 1+1 = 2, loudness 7+1 =
            // 8, pitch -100, high-pass cutoff 10+1 = 11.
            Assert.Equal(new object[] { 2f, 2f, 3f, 4f, 5f, 6f, 8f, (short)-100, (ushort)8000, (ushort)11 },
                new object[] { sfx.Volume, sfx.DistanceRollOffScale, sfx.OcclusionDamping, sfx.EnvironmentalFilterDamping, sfx.SourceReverbDamping, sfx.DistanceReverbDamping, sfx.EnvironmentalLoudness, sfx.Pitch, sfx.LpfCutoff, sfx.HpfCutoff });
            Assert.Same(tree.Root, tree.Root.Children[1].Parent);

            model.Reset();
            // Reset raises DataChanged with a tree whose Root is null.
            Assert.Null(tree.Root);
        }

        [Fact]
        public void CategoryModelInitFailsOnMissingFilesAndTwoParents()
        {
            AppConfig config = WriteCategoryFiles("<Category name='A'><CategoryRef><CategoryId>C</CategoryId></CategoryRef></Category><Category name='B'><CategoryRef><CategoryId>C</CategoryId></CategoryRef></Category><Category name='C'/>");
            // C is listed under both A and B, so Init throws.
            Assert.Contains("already has parent category", Assert.Throws<ApplicationException>(() => new CategoryDataModel(config).Init()).Message);
            File.Delete(config.Root + "categories.dat");
            // Once the binary name table is deleted, Init fails to load the files.
            Assert.Contains("Could not load", Assert.Throws<ApplicationException>(() => new CategoryDataModel(config).Init()).Message);
        }

        [Fact]
        public void PhysicalVoiceModelDecodesRecords()
        {
            var model = new PhysicalVoiceModel();
            IList<PhysicalVoiceData> voices = null;
            model.DataChanged += data => voices = data.ToList();
            // Two 8-byte records, each a 32-bit wave name hash followed by four single-byte
            // fields.
            model.Visualize(new[] { Bytes.Packet(VisualizationType.PhysicalVoiceData, true, Bytes.Of(true, 0xAABBCCDDu, (byte)1, (byte)2, (byte)3, (byte)4, 7u, (byte)5, (byte)6, (byte)7, (byte)8)) });
            Assert.Equal(new[] { "AABBCCDD 1 2 3 4", "00000007 5 6 7 8" }, voices.Select(v => string.Format("{0:X8} {1} {2} {3} {4}", v.WaveNameHash, v.WaveSlotIndex, v.BucketId, v.VoiceId, v.PhysicalVoiceId)));
            model.Reset();
            // Reset raises DataChanged with an empty list.
            Assert.Empty(voices);
        }

        public static byte[] VirtualVoiceRecord(bool bigEndian, int i)
        {
            // Fields in order: a 64-bit score of 2^40 + i, playtime -5 - i, state 2, a hash, four
            // floats, a 16-bit group id, three bytes and a flags byte, which is 5 for the first
            // record and 2 for the second.
            return Bytes.Of(bigEndian, (1UL << 40) + (uint)i, -5 - i, 2u, 0xC0FFEEu + (uint)i, 0.25f, 0.75f, 0.5f, 1.5f, (ushort)(300 + i), (byte)1, (byte)2, (byte)3, (byte)(i == 0 ? 5 : 2));
        }

        [Fact]
        public void VirtualVoiceModelDecodesRecords()
        {
            var model = new VirtualVoiceModel();
            IList<VirtualVoiceData> voices = null;
            model.DataChanged += data => voices = data.ToList();
            model.Visualize(new[] { Bytes.Packet(VisualizationType.VirtualVoiceData, false, VirtualVoiceRecord(false, 0).Concat(VirtualVoiceRecord(false, 1)).ToArray()) });
            // Traced: 2^40 = 1099511627776. Flags 5 (binary 101) give True False True, and 2
            // (binary 010) gives False True False. So bits 0, 1 and 2 set NeedsSampleData,
            // ShouldControlSubmix and HasEffectChain.
            Assert.Equal(new[] { "1099511627776 -5 2 C0FFEE 0.25 0.75 0.5 1.5 300 1 2 3 True False True", "1099511627777 -6 2 C0FFEF 0.25 0.75 0.5 1.5 301 1 2 3 False True False" },
                voices.Select(v => string.Join(" ", v.VirtualizationScore, v.Playtime, v.State, v.WaveNameHash.ToString("X"), v.SourceEffectWetMix, v.SourceEffecDryMix, v.RequestedVolume, v.PostSubmixVolume, v.GroupId, v.WaveSlotIndex, v.BucketId, v.VoiceId, v.NeedsSampleData, v.ShouldControlSubmix, v.HasEffectChain)));
            model.Reset();
            // Reset raises DataChanged with no voices.
            Assert.Empty(voices);
        }
    }
}
