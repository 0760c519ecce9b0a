// Stands in for Lidgren.Network's NetOutgoingMessage / NetIncomingMessage, which the game names only in the
// signatures of GrowingPlant.NetworkEncode/NetworkDecode: a byte buffer written and read in order.
using System.IO;

namespace Lidgren.Network
{
    public class NetOutgoingMessage
    {
        private readonly MemoryStream _stream = new MemoryStream();

        public BinaryWriter Writer { get; private set; }

        public NetOutgoingMessage()
        {
            Writer = new BinaryWriter(_stream);
        }

        public byte[] Data
        {
            get { return _stream.ToArray(); }
        }
    }

    public class NetIncomingMessage
    {
        public BinaryReader Reader { get; private set; }

        public NetIncomingMessage(byte[] data)
        {
            Reader = new BinaryReader(new MemoryStream(data));
        }
    }
}
