/*
 * A usable music item that plays a random song through the audio handler when it is used, with use
 * cursors set for both the world and the inventory. Each new instance takes an ID from a shared
 * static counter. The ID is sent over the network, so a deserialized boombox takes the sender's ID
 * instead of a fresh one.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;

namespace SignsOfLife.Entities.Items.Materials
{
    class Boombox : InventoryItem
    {
        /// <summary>
        /// Shared by every instance and incremented before it is returned, so the first boombox
        /// gets ID 1.
        /// </summary>
        static int _nextBoomboxID = 0;

        public int _boomboxID = -1;

        public Boombox()
            : base(0, 0, ContentHandler.GetItemTextureBounds("boombox"))
        {
            Category = "Musical Device";

            Name = "Boombox";
            NewInventoryItemType = InventoryItemType.BOOMBOX;
            _boomboxID = GetNextBoomboxID();

            WorldCursorOverrideType = CursorType.USE;
            InventoryCursorOverrideType = CursorType.USE;

            this.IsUsableInWorld = true;
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);

            AudioHandler.PlayGenuinelyRandomSong();
        }
        
        private static int GetNextBoomboxID()
        {
            _nextBoomboxID++;
            return _nextBoomboxID;
        }

        public void SetBoomboxID(int boomboxID)
        {
            this._boomboxID = boomboxID;
        }

        public int GetBoomboxID()
        {
            return this._boomboxID;
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            outmsg.Write(GetBoomboxID());
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            // Overwrites the ID assigned in the constructor with the one read from the stream.
            SetBoomboxID(inmsg.ReadInt32());
        }
    }
}
