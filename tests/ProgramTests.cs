/*
 * Runs the built Visualization.exe under mono as a separate process and plays the game's side over
 * TCP. The executable and its two libraries are copied into a fresh temporary folder, together
 * with a config naming the loopback address, a free port, the category files and big-endian mode.
 * The category root comes from WriteCategoryFiles. The test waits for each expected console line,
 * then sends an empty line and expects exit code 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Visualization;
using Xunit;

namespace Tests
{
    public class ProgramTests
    {
        [Fact]
        public void VisualizerShowsAVirtualVoiceFromTheGame()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in new[] { "Visualization.exe", "rage.dll", "rage.ToolLib.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(dir, file));
            }
            int port = VisualizationTests.FreePort();
            File.WriteAllText(Path.Combine(dir, "Visualization.exe.config"), "<configuration><appSettings><add key='Address' value='127.0.0.1'/><add key='Port' value='" + port
                + "'/><add key='CategoryMetaDataFile' value='categories.dat'/><add key='CategoryDataFile' value='categories.xml'/><add key='IsBigEndian' value='true'/></appSettings></configuration>");
            AppConfig config = VisualizationTests.WriteCategoryFiles(VisualizationTests.Categories);

            var lines = new List<string>();
            // Output lines arrive on another thread, so every read and write of lines takes its
            // lock.
            Func<string, bool> printed = text => { lock (lines) return lines.Any(line => line.Contains(text)); };
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" \"{2}\"", Path.Combine(dir, "Visualization.exe"), Bytes.Settings, config.Root))
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            using (Process process = Process.Start(start))
            {
                // A null Data marks the end of output and is kept as an empty line.
                process.OutputDataReceived += (sender, e) => { lock (lines) lines.Add(e.Data ?? string.Empty); };
                process.BeginOutputReadLine();
                try
                {
                    // The program prints Listening only after network.Start, so connecting after
                    // that line finds the server running.
                    Bytes.WaitFor(() => printed("Listening"));
                    using (var game = new TcpClient("127.0.0.1", port))
                    {
                        NetworkStream stream = game.GetStream();
                        // A type 2 packet with the two-byte body PC, written little-endian; up to
                        // 8 bytes of the reply are read and discarded.
                        byte[] platform = Bytes.Of(false, (byte)2, 0u, (ushort)2, (byte)0, (byte)'P', (byte)'C');
                        stream.Write(platform, 0, platform.Length);
                        stream.Read(new byte[8], 0, 8);
                        // Makes virtual voices the active visualizer so their packets are kept; an
                        // empty list is expected first.
                        process.StandardInput.WriteLine("VirtualVoices");
                        Bytes.WaitFor(() => printed("Virtual voices: 0"));

                        byte[] body = VisualizationTests.VirtualVoiceRecord(false, 0);
                        // Type 8 carries the voice record under the same 8-byte header layout.
                        byte[] packet = Bytes.Of(false, (byte)8, 0u, (ushort)body.Length, (byte)0).Concat(body).ToArray();
                        stream.Write(packet, 0, packet.Length);
                        Bytes.WaitFor(() => printed("VirtualizationScore=1099511627776 Playtime=-5 State=2"));
                    }
                    process.StandardInput.WriteLine();
                    Assert.True(process.WaitForExit(10000));
                    Assert.Equal(0, process.ExitCode);
                }
                finally
                {
                    // Kills the process if a step failed or timed out, so it does not outlive the
                    // test.
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
                }
            }
        }
    }
}
