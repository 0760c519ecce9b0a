/*
 * Implements a flippable wooden chair that a player can sit in. Use walks the player to the chair
 * if the chair is in the world and informs the network client. Reached then mounts the player with
 * the sit animations. Removing the chair makes any seated player stand. Network serialization
 * sends whether someone is sitting and, if so, their Steam ID, so the receiving side can mount
 * that same player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using Steamworks;

namespace SignsOfLife.Entities.Items.Furniture
{
    class WoodChair : FurnitureItem
    {
        public WoodChair() : base("wooden_chair")
        {
            NewInventoryItemType = InventoryItemType.CHAIR_WOOD;
            IsFlippable = true;
            UseAnimationOffset = new Vector2(-3, 0);
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
            if (IsInWorld)
            {
                playerEntity.MoveToEntityDynamic(this);
            }

            // This is sent even when the chair is not in the world, and it uses the local player
            // entity rather than the playerEntity argument.
            SteamNetworkClient.SendPlayerMoveToItem(SpaceGame._playerEntity, this);
        }

        public override void Reached(Entity entity)
        {      
            if (entity is PlayerEntity)
            {
                var p = entity as PlayerEntity;
                p.Mount(this, "sit", "getInChair", "getOutChair");
            }
        }
        public override void RemovedFromWorld(Map map)
        {
            base.RemovedFromWorld(map);
            if (EntitySittingOnMe is PlayerEntity)
            {
                (EntitySittingOnMe as PlayerEntity).Stand();
            }
        }
        public override void NetworkSerialize(System.IO.BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            var p = EntitySittingOnMe as PlayerEntity;
            if (p != null)
            {
                // The boolean is written first so that NetworkDeserialize knows whether an ID
                // follows; the reads there must stay in this same order.
                outmsg.Write(true);
                outmsg.Write((ulong)p.SteamID);
            }
            else
            {
                outmsg.Write(false);
            }
        }
        public override void NetworkDeserialize(System.IO.BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            if (inmsg.ReadBoolean())
            {
                // An unknown ID mounts no one, and the mount uses the same animation names as
                // Reached so remote sitters look the same.
                NetworkUtils.GetPlayer(new CSteamID(inmsg.ReadUInt64()))?.Mount(this, "sit", "getInChair", "getOutChair");
            }
        }
        
    }
}
