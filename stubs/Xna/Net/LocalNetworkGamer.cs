// Stand-in for XNA's LocalNetworkGamer (Microsoft.Xna.Framework.Net): a gamer of this
// NetworkSession, who sends packets to the other gamers of the session and receives theirs.
// Packets sent reach the recipient's NetworkSession at its next Update.
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class LocalNetworkGamer : NetworkGamer
    {
        private readonly List<(byte[] Data, LocalNetworkGamer Sender)> _inFlight = new List<(byte[], LocalNetworkGamer)>();
        private readonly Queue<(byte[] Data, LocalNetworkGamer Sender)> _received = new Queue<(byte[], LocalNetworkGamer)>();

        /// <summary>
        /// True while a received packet waits to be read.
        /// </summary>
        public bool IsDataAvailable
        {
            get { return _received.Count > 0; }
        }

        internal LocalNetworkGamer(NetworkSession session, byte id, SignedInGamer signedInGamer)
            : base(session, id, signedInGamer.Gamertag)
        {
        }

        /// <summary>
        /// Sends the writer's data to every other gamer of the session and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] bytes = data.TakeData();
            foreach (NetworkGamer gamer in Session.AllGamers)
            {
                if (gamer != this)
                {
                    gamer.Origin.Post(bytes, this);
                }
            }
        }

        /// <summary>
        /// Sends the writer's data to one gamer and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            recipient.Origin.Post(data.TakeData(), this);
        }

        /// <summary>
        /// Reads the oldest received packet into the reader; sender is the gamer who sent it (null
        /// if that gamer has left). Returns the packet's length.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            (byte[] Data, LocalNetworkGamer Sender) packet = _received.Dequeue();
            data.Fill(packet.Data);
            sender = Session.FindGamer(packet.Sender);
            return packet.Data.Length;
        }

        /// <summary>
        /// Voice chat does not exist here.
        /// </summary>
        public void EnableSendVoice(NetworkGamer remoteGamer, bool enable)
        {
        }

        /// <summary>
        /// Queues a packet sent to this gamer; it is received at the session's next Update.
        /// </summary>
        internal void Post(byte[] data, LocalNetworkGamer sender)
        {
            _inFlight.Add((data, sender));
        }

        /// <summary>
        /// Makes the queued packets available to ReceiveData.
        /// </summary>
        internal void Deliver()
        {
            foreach ((byte[] Data, LocalNetworkGamer Sender) packet in _inFlight)
            {
                _received.Enqueue(packet);
            }
            _inFlight.Clear();
        }
    }
}
