/*
 * Connects a server of game clients to the visualizer through a background thread. Every 100 ms
 * the thread updates the server and, while any client is connected, first writes queued outgoing
 * packets to every client and then reads incoming packets. Send and Receive are called from other
 * threads, so the outgoing and incoming queues are shared under locks. Packets carry a header with
 * type, timestamp and length. A SetRuntimePlatform packet sets the byte order and is answered with
 * a receipt. The client count drives Connected and Disconnected, and Start must run before any
 * traffic moves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using rage.ToolLib;
using rage.ToolLib.Networking;

namespace Visualization.Core
{
    public class Network : INetwork, IDisposable
    {
        #region Events
        /// <see cref="INetwork.EndianChanged"/>
        public event Action EndianChanged
        { 
            add { m_endianChanged += value; }
            remove { m_endianChanged -= value; }
        }
        private Action m_endianChanged;

        /// <see cref="INetwork.Connected"/>
        public event Action Connected
        {
            add { m_connected += value; }
            remove { m_connected -= value; }
        }
        private Action m_connected;
        
        /// <see cref="INetwork.Disconnected"/>
        public event Action Disconnected
        {
            add { m_disconnected += value; }
            remove { m_disconnected -= value; }
        }
        private Action m_disconnected;
        
        /// <see cref="INetwork.DataArrived"/>
        public event Action DataArrived
        {
            add { m_dataArrived += value; }
            remove { m_dataArrived -= value; }
        }
        private Action m_dataArrived;
        #endregion

        #region Fields
        private readonly INetworkTiming m_networkTiming;
        private readonly audProjectSettings m_projectSettings;
        /// <summary>
        /// This header-only reply is reused for every platform command. Only its type byte stays
        /// fixed, its timestamp is overwritten in place before each write, and its length bytes
        /// stay zero.
        /// </summary>
        private readonly byte[] m_receiptMsg;
        private readonly Queue<VisualizerPacket> m_receiveQueue;
        private readonly Queue<byte[]> m_sendQueue;
        private readonly IServer m_server;
        /// <summary>
        /// Each client's packet whose header was read but whose body had not all arrived.
        /// </summary>
        private readonly Dictionary<IClient, VisualizerPacket> m_pendingPackets;
        /// <summary>
        /// Counts connected clients; IsConnected is true while this is above zero.
        /// </summary>
        private int m_connectedCount; 
        private Thread m_processingThread;
        #endregion

        public Network(IServer server, INetworkTiming networkTiming, audProjectSettings projectSettings)
        {
            if (server == null) throw new ArgumentNullException("server");
            if (networkTiming == null) throw new ArgumentNullException("networkTiming");
            if (projectSettings == null) throw new ArgumentNullException("projectSettings");

            m_server = server;
            m_networkTiming = networkTiming;
            m_projectSettings = projectSettings;
            m_receiveQueue = new Queue<VisualizerPacket>();
            m_sendQueue = new Queue<byte[]>();
            m_pendingPackets = new Dictionary<IClient, VisualizerPacket>();

            m_receiptMsg = new byte[VisualizerPacket.PacketHeaderSize];
            m_receiptMsg[0] = (byte)VisualizationType.MessageReceipt;
        }

        #region INetwork
        /// <summary>
        /// Start the network.
        /// </summary>
        public void Start()
        {
            // The guard keeps a second Start while the thread is alive from subscribing the
            // handlers twice or starting a second thread.
            if (m_processingThread == null || !m_processingThread.IsAlive)
            {
                m_server.ClientConnected += OnClientConnected;
                m_server.ClientDisconnected += OnClientDisconnected; 
                
                m_server.Start();

                m_processingThread = new Thread(Process);
                m_processingThread.Name = "Visualizer - Network";
                m_processingThread.IsBackground = true;
                m_processingThread.Start();
            }
        }

        /// <see cref="INetwork.IsBigEndian"/>
        public bool IsBigEndian { get; private set; }

        /// <see cref="INetwork.IsConnected"/>
        public bool IsConnected
        {
            get { return m_connectedCount > 0; }
        }

        /// <see cref="INetwork.Send"/>
        public void Send(VisualizationType type, byte[] data, ushort length)
        {
            // A null buffer is accepted only with length 0. A length larger than the buffer throws
            // before anything is queued.
            int buffersize = data == null ? 0 : data.Length;
            
            if (length > buffersize)
            {
                throw new ArgumentException(string.Format("The length specified ({0} bytes) is greater than the size of the provided buffer ({1} bytes).", length, buffersize));
            }

            // The packet is built now, so it carries the timestamp and byte order current at this
            // call, not those at the time of sending.
            byte[] outgoingPacket = CreateOutgoingPacket(type, data, length);

            lock (m_sendQueue)
            {
                m_sendQueue.Enqueue(outgoingPacket);
            }
        }

        /// <see cref="INetwork.Receive"/>
        public VisualizerPacket Receive()
        {
            // Returns the oldest packet, one per call, or null when the queue is empty.
            VisualizerPacket packet = null;

            lock (m_receiveQueue)
            {
                if (m_receiveQueue.Count > 0)
                {
                    packet = m_receiveQueue.Dequeue();
                }
            }

            return packet;
        }

        /// <see cref="INetwork.Stop"/>
        public void Stop()
        {
            if (m_processingThread != null && m_processingThread.IsAlive)
            {
                // Aborting ends the polling loop. The server is then stopped and the handlers
                // detached, so later connection events are no longer counted.
                m_processingThread.Abort();
                m_processingThread = null;
                
                m_server.Stop();

                m_server.ClientConnected -= OnClientConnected;
                m_server.ClientDisconnected -= OnClientDisconnected;
            }
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            Stop();
        }
        #endregion

        #region Connection Events
        private void OnClientDisconnected(IClient client)
        {
            --m_connectedCount;
            // Any half-read packet for this client is dropped so it is not left keyed by a client
            // that has left.
            m_pendingPackets.Remove(client);

            if (!IsConnected)
            {
                m_disconnected.Raise();

                // The next game names its platform with a header in the starting order.
                if (IsBigEndian)
                {
                    IsBigEndian = false;
                    m_endianChanged.Raise();
                }
            }
        }

        private void OnClientConnected(IClient client)
        {
            bool wasConnected = IsConnected;
            ++m_connectedCount;

            // Connected is raised only when the count goes from zero to one. For example, a second
            // client joining does not raise it.
            if (!wasConnected && IsConnected)
            {
                m_connected.Raise();
            }
        }
        #endregion

        #region Processing
        /// <summary>
        /// The loop never ends by itself; Stop's Abort ends it. Outgoing packets queued while no
        /// client is connected stay queued until one connects.
        /// </summary>
        private void Process()
        {
            while (true)
            {
                m_server.Update();

                if (IsConnected)
                {
                    SendData();
                    ReceiveData();
                }

                Thread.Sleep(100);
            }
        }

        private void ReceiveData()
        {
            foreach (IClient client in m_server.Clients)
            {
                byte[] header = null;
                VisualizerPacket visualizerPacket;

                // Reads headers until the client has no full header left, so one pass drains all
                // buffered packets. A packet whose body was short on an earlier pass comes first.
                while (m_pendingPackets.TryGetValue(client, out visualizerPacket) ||
                       (header = client.Read(VisualizerPacket.PacketHeaderSize)) != null)
                {
                    // A new header is decoded with the current byte order, so a platform command
                    // earlier in the same pass affects the headers that follow it.
                    visualizerPacket = visualizerPacket ?? new VisualizerPacket(header, 0, IsBigEndian);

                    if (visualizerPacket.Type == VisualizationType.SetRuntimePlatform)
                    {
                        HandleSetRuntimePlatformCommand(client, visualizerPacket);
                    }
                    else if (visualizerPacket.Type != VisualizationType.Invalid &&
                             visualizerPacket.Type != VisualizationType.MessageReceipt)
                    {
                        HandleVisualizerPacket(client, visualizerPacket);
                    }

                    // Its body is still short, so the rest of it waits for the next pass.
                    if (m_pendingPackets.ContainsKey(client))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The count is taken once, so packets added by Send during this pass wait for the next
        /// one. The lock is held only around each dequeue, so Send is not blocked while clients are
        /// written. Each packet goes to every client.
        /// </summary>
        private void SendData()
        {
            int count;

            lock (m_sendQueue)
            {
                count = m_sendQueue.Count;
            }

            for (; count > 0; --count)
            {
                byte[] toSend;

                lock (m_sendQueue)
                {
                    toSend = m_sendQueue.Dequeue();
                }

                foreach (IClient client in m_server.Clients)
                {
                    client.Write(toSend, 0, toSend.Length);
                }
            }
        }
        #endregion

        #region Helpers
        private void HandleVisualizerPacket(IClient client, VisualizerPacket visualizerPacket)
        {
            if (ReadPacketContent(client, visualizerPacket))
            {
                lock (m_receiveQueue)
                {
                    m_receiveQueue.Enqueue(visualizerPacket);
                    // Raised once for each packet added to the queue.
                    m_dataArrived.Raise();
                }
            }
        }

        /// <summary>
        /// Returns true with the body attached when the whole body could be read, which also clears
        /// any pending entry for the client.
        /// </summary>
        private bool ReadPacketContent(IClient client, VisualizerPacket visualizerPacket)
        {
            // If the body is not fully available, the packet is kept for the client, its header
            // already consumed, and its body is read on a later pass.
            byte[] data = client.Read(visualizerPacket.Size);

            if (data != null)
            {
                m_pendingPackets.Remove(client);
                visualizerPacket.SetData(data);
                return true;
            }
            
            m_pendingPackets[client] = visualizerPacket;
            return false;
        }

        private void HandleSetRuntimePlatformCommand(IClient client, VisualizerPacket visualizerPacket)
        {
            // Read in the platform, set it in the cfg and respond to the client
            if (ReadPacketContent(client, visualizerPacket))
            {
                var sb = new StringBuilder();
                
                Stream stream = visualizerPacket.Data;
                // The body is read as one character per byte, so the bytes 0x41 0x42 give the tag
                // "AB".
                for (ushort i = 0; i < visualizerPacket.Size; ++i)
                {
                    sb.Append((char)stream.ReadByte());
                }

                m_projectSettings.SetCurrentPlatformByTag(sb.ToString());

                bool isBigEndian = m_projectSettings.IsBigEndian();

                // EndianChanged is raised only when the platform's byte order actually differs
                // from the current one.
                if (isBigEndian != IsBigEndian)
                {
                    IsBigEndian = isBigEndian;
                    m_endianChanged.Raise();
                }

                // The receipt goes only to the client that sent the command. It is written after
                // the byte order is updated, so its timestamp uses the new order.
                client.Write(WriteTimestamp(m_receiptMsg), 0, VisualizerPacket.PacketHeaderSize);
            }
        }

        /// <summary>
        /// Overwrites bytes 1 to 4 of the given array in place and returns that same array.
        /// </summary>
        private byte[] WriteTimestamp(byte[] packetData)
        {
            uint timestamp = m_networkTiming.GetTimestamp();
            
            // First 4 bytes (after type) should be the timestamp
            byte[] dataToSend = BitConverter.GetBytes(timestamp);
            if (IsBigEndian)
                dataToSend = dataToSend.Reverse();
            Array.Copy(dataToSend, 0, packetData, 1, 4);

            return packetData;
        }

        /// <summary>
        /// The layout is byte 0 for the type, bytes 1 to 4 for the timestamp, bytes 5 and 6 for the
        /// length, and the body from PacketHeaderSize on. For example, a length of 3 gives an array
        /// three bytes longer than the header.
        /// </summary>
        private byte[] CreateOutgoingPacket(VisualizationType type, byte[] data, ushort length)
        {
            var outgoingPacket = new byte[VisualizerPacket.PacketHeaderSize + length];

            // Packet ID
            outgoingPacket[0] = (byte)type;

            WriteTimestamp(outgoingPacket);
            
            // Length
            byte[] dataToSend = BitConverter.GetBytes(length);
            if (IsBigEndian)
                dataToSend = dataToSend.Reverse();
            Array.Copy(dataToSend, 0, outgoingPacket, 5, 2);

            // Data
            if (length > 0)
            {
                Array.Copy(data, 0, outgoingPacket, VisualizerPacket.PacketHeaderSize, length);
            }

            return outgoingPacket;
        }
        #endregion
    }
}
