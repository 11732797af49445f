/*
 * Contract for saving a packet history to a file and loading one back, each reporting success as a
 * bool.
 */
namespace Visualization.Core
{
    public interface IPacketHistorySerialization
    {
        bool Serialize(string fileName, IPacketHistory packetHistory);

        bool Deserialize(string fileName, IPacketHistory packetHistory);
    }
}
