/*
 * Contract for the connection that carries packets. Start and Stop bracket its use, Send writes
 * typed bytes, Receive returns a packet, and events report connection, endianness and arrivals.
 */
using System;

namespace Visualization.Core
{
    public interface INetwork : IDisposable
    {
        Boolean IsBigEndian { get; }
        Boolean IsConnected { get; }
        
        event Action EndianChanged;
        event Action Connected;
        event Action Disconnected;
        event Action DataArrived;

        void Start();
        
        void Send(VisualizationType type, Byte[] data, UInt16 length);
        
        VisualizerPacket Receive();

        void Stop();
    }
}
