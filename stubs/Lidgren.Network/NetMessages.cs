// Stands in for Lidgren.Network's NetOutgoingMessage / NetIncomingMessage, which the game names only in the
// signatures of GrowingPlant.NetworkEncode/NetworkDecode; no caller uses a member of either.
namespace Lidgren.Network
{
    public class NetOutgoingMessage
    {
    }

    public class NetIncomingMessage
    {
    }
}
