/*
 * A stool that works like the cafe chair. Using it walks the player over when it is placed in the
 * world, and arriving mounts the player with the chair animations. Removal from the world stands
 * up a seated player. Its network state adds an occupied flag and the seated player's Steam ID,
 * and the receiving side uses them to remount that player on the stool.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.Furniture
{
    class PioneerCafeStool : FurnitureItem
    {
        public PioneerCafeStool() : base("pioneer_cafe_stool")
        {
            NewInventoryItemType = InventoryItemType.PIONEER_CAFE_STOOL;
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
            // The message is sent whether or not the stool is in the world. It always names the
            // local SpaceGame._playerEntity rather than the argument.
            SignsOfLife.Network.SteamNetworkClient.SendPlayerMoveToItem(SpaceGame._playerEntity, this);
        }

        public override void Reached(Entity entity)
        {
            // Non-player entities that reach the stool are ignored. Only a PlayerEntity is
            // mounted.
            if (entity is PlayerEntity)
            {
                ((PlayerEntity)entity).Mount(this, "sit", "getInChair", "getOutChair");
            }
        }

        public override void RemovedFromWorld(Map map)
        {
            base.RemovedFromWorld(map);
            // Standing the player up after the base removal keeps anyone from staying mounted on a
            // stool that has left the world.
            if (EntitySittingOnMe is PlayerEntity)
            {
                (EntitySittingOnMe as PlayerEntity).Stand();
            }
        }

        public override void NetworkSerialize(System.IO.BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            //also serialize info about any person who is sitting on this, if it exists
            PlayerEntity sitter = EntitySittingOnMe as PlayerEntity;
            if (sitter != null)
            {
                outmsg.Write(true);
                // The ID is cast to ulong and written after the true flag. NetworkDeserialize
                // reads a bool and then a UInt64, in the same order.
                outmsg.Write((ulong)sitter.SteamID);
            }
            else
            {
                outmsg.Write(false);
            }
        }
        public override void NetworkDeserialize(System.IO.BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            // A false flag means no sitter ID follows in the stream.
            if (inmsg.ReadBoolean())
            {
                //reconstruct the player and force them to mount the chair
                Steamworks.CSteamID sitterId = (Steamworks.CSteamID)inmsg.ReadUInt64();
                PlayerEntity sitter = SignsOfLife.Network.NetworkUtils.GetPlayer(sitterId);
                // A null result from GetPlayer for an unknown ID mounts no one.
                sitter?.Mount(this, "sit", "getInChair", "getOutChair");
            }
        }
    }
}
