/*
 * A chair the player can sit in. Using it walks the player to the chair if the chair is placed in
 * the world. Reaching it mounts the player with the sit, get-in and get-out animations. Network
 * state adds an occupied flag and the sitter's Steam ID after the base state, and reading it back
 * remounts that player on the receiving side. Removing the chair from the world makes a seated
 * player stand.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.Furniture
{
    class PioneerCafeChair : FurnitureItem
    {
        public PioneerCafeChair() : base("pioneer_cafe_chair")
        {
            NewInventoryItemType = InventoryItemType.PIONEER_CAFE_CHAIR;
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
            // The move-to message is sent even when the chair is not in the world. It names
            // SpaceGame._playerEntity, not the playerEntity argument.
            SignsOfLife.Network.SteamNetworkClient.SendPlayerMoveToItem(SpaceGame._playerEntity, this);
        }

        public override void Reached(Entity entity)
        {
            // Only players mount. Any other entity that reaches the chair is ignored.
            if (entity is PlayerEntity)
            {
                ((PlayerEntity)entity).Mount(this, "sit", "getInChair", "getOutChair");
            }
        }

        public override void RemovedFromWorld(Map map)
        {
            base.RemovedFromWorld(map);
            // The player is stood up after the base removal, so they are not left mounted on a
            // chair that is gone.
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
                // The ID is written as a raw 64-bit value right after the true flag, and
                // NetworkDeserialize reads the two in that order.
                outmsg.Write((ulong)sitter.SteamID);
            } else
            {
                outmsg.Write(false);
            }
        }
        public override void NetworkDeserialize(System.IO.BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            // When the flag is false, nothing more was written for the sitter.
            if (inmsg.ReadBoolean())
            {
                //reconstruct the player and force them to mount the chair
                Steamworks.CSteamID sitterId = (Steamworks.CSteamID)inmsg.ReadUInt64();
                PlayerEntity sitter = SignsOfLife.Network.NetworkUtils.GetPlayer(sitterId);
                // An unknown ID gives null here, and then no one is mounted.
                sitter?.Mount(this, "sit", "getInChair", "getOutChair");
            }
        }
    }
}
