// Stand-in for the outside tool library: a TCP server polled for new and closed clients.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace rage.ToolLib.Networking
{
    public interface IClient
    {
        /// <summary>
        /// Exactly count bytes when that many are waiting, else null and nothing is consumed.
        /// </summary>
        byte[] Read(int count);
        void Write(byte[] data, int offset, int count);
    }

    public interface IServer
    {
        event Action<IClient> ClientConnected;
        event Action<IClient> ClientDisconnected;

        IEnumerable<IClient> Clients { get; }

        void Start();
        /// <summary>
        /// Drops closed clients and accepts waiting connections, raising the events.
        /// </summary>
        void Update();
        void Stop();
    }

    public interface INetworkTiming
    {
        uint GetTimestamp();
    }

    /// <summary>
    /// Milliseconds since its creation.
    /// </summary>
    public class NetworkTiming : INetworkTiming
    {
        private readonly Stopwatch m_stopwatch = Stopwatch.StartNew();

        public uint GetTimestamp()
        {
            return (uint)m_stopwatch.ElapsedMilliseconds;
        }
    }

    public class Server : IServer
    {
        private readonly TcpListener m_listener;
        private readonly List<Client> m_clients = new List<Client>();

        public Server(IPAddress address, int port)
        {
            m_listener = new TcpListener(address, port);
        }

        public event Action<IClient> ClientConnected;
        public event Action<IClient> ClientDisconnected;

        public IEnumerable<IClient> Clients
        {
            get { return m_clients; }
        }

        public void Start()
        {
            m_listener.Start();
        }

        public void Update()
        {
            foreach (Client client in m_clients.Where(client => client.IsClosed).ToList())
            {
                m_clients.Remove(client);
                client.Close();
                ClientDisconnected.Raise(client);
            }
            while (m_listener.Pending())
            {
                var client = new Client(m_listener.AcceptTcpClient());
                m_clients.Add(client);
                ClientConnected.Raise(client);
            }
        }

        public void Stop()
        {
            m_listener.Stop();
            m_clients.ForEach(client => client.Close());
            m_clients.Clear();
        }

        private class Client : IClient
        {
            private readonly TcpClient m_tcpClient;

            public Client(TcpClient tcpClient)
            {
                m_tcpClient = tcpClient;
            }

            /// <summary>
            /// Readable with nothing to read means the other side has closed.
            /// </summary>
            public bool IsClosed
            {
                get { return m_tcpClient.Client.Poll(0, SelectMode.SelectRead) && m_tcpClient.Available == 0; }
            }

            public byte[] Read(int count)
            {
                if (m_tcpClient.Available < count)
                {
                    return null;
                }
                var data = new byte[count];
                for (int total = 0; total < count; )
                {
                    total += m_tcpClient.GetStream().Read(data, total, count - total);
                }
                return data;
            }

            public void Write(byte[] data, int offset, int count)
            {
                m_tcpClient.GetStream().Write(data, offset, count);
            }

            public void Close()
            {
                m_tcpClient.Close();
            }
        }
    }
}
