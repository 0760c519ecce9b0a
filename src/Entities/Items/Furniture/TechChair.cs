/*
 * Makes a flippable chair that a player can sit in. Use walks the player to it and tells peers,
 * Reached mounts the player with the sit animations on arrival, and RemovedFromWorld stands the
 * sitter up. The occupant travels in network snapshots as a flag followed by a Steam ID, so peers
 * see who is seated.
 */
using System;
using SignsOfLife.Utils;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoGame;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Maps;
using SignsOfLife.UI.Containers;
using SignsOfLife.Network;
using System.IO;
using Steamworks;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechChair : FurnitureItem
    {
        public TechChair()
            : base("tech_chair")
        {
            Name = "Tech Chair";
            Description = "A well constructed chair made of various natural and synthetic materials. It is comfortably, but not annoyingly so.";

            NewInventoryItemType = InventoryItemType.TECH_CHAIR;

            IsFlippable = true;

            UseAnimationOffset = new Vector2(-3, 0);
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);

            // The local walk starts only when the chair is placed in the world; the move-to-item
            // message is sent either way.
            if (IsInWorld)
            {
                playerEntity.MoveToEntityDynamic(this);
            }

            SteamNetworkClient.SendPlayerMoveToItem(SpaceGame._playerEntity, this);
        }

        public override void Reached(Entity entity)
        {
            // Only players mount; any other entity that arrives is ignored.
            if (entity is PlayerEntity)
            {
                (entity as PlayerEntity).Mount(this, "sit", "getInChair", "getOutChair");
            }
        }

        public override void RemovedFromWorld(Map map)
        {
            base.RemovedFromWorld(map);

            // A seated player is stood up when the chair leaves the world.
            if (EntitySittingOnMe is PlayerEntity)
            {
                (EntitySittingOnMe as PlayerEntity).Stand();
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);

            PlayerEntity playerEntity = EntitySittingOnMe as PlayerEntity;
            // An occupied chair writes true and then the 64-bit Steam ID; an empty chair writes
            // only false. NetworkDeserialize reads the ID only after a true flag.
            if (playerEntity != null)
            {
                outmsg.Write(true);
                outmsg.Write((UInt64)playerEntity.SteamID);
            }
            else
            {
                outmsg.Write(false);
            }
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);

            if (inmsg.ReadBoolean())
            {
                PlayerEntity player = NetworkUtils.GetPlayer((CSteamID)inmsg.ReadUInt64());
                // An ID that matches no known player is skipped and the chair stays empty here,
                // but the ID bytes have already been read.
                if (player != null)
                {
                    player.Mount(this, "sit", "getInChair", "getOutChair");
                }
            }
        }
    }
}
