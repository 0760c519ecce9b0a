/*
 * A flippable bed that players mount in the inBed pose, with getInBed and getOutBed transitions.
 * Use walks the player to the bed when it is in the world, and Reached then mounts them. Removing
 * the bed stands its occupant up. Network sync adds an occupant flag and Steam ID after the base
 * data, and reading them back re-mounts that player.
 */
namespace SignsOfLife.Entities.Items.Furniture
{
    using System.IO;
    using Network;
    using Steamworks;

    class TechBed : FurnitureItem
    {
        public TechBed() : base("techBed")
        {
            Name = "Bed";
            NewInventoryItemType = InventoryItemType.TECH_BED;
            Weight = 100;
            IsFlippable = true;
            UseAnimationOffset = new Microsoft.Xna.Framework.Vector2(64, 0);
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);

            if (IsInWorld)
            {
                playerEntity.MoveToEntityDynamic(this);
            }

            // This is sent even when the bed is not in the world. It always names the local player
            // rather than the playerEntity argument.
            SteamNetworkClient.SendPlayerMoveToItem(SpaceGame._playerEntity, this);
        }

        public override void Reached(Entity entity)
        {
            if (entity is PlayerEntity)
            {
                ((PlayerEntity)entity).Mount(this, "inBed", "getInBed", "getOutBed");
            }
        }

        public override void RemovedFromWorld(SignsOfLife.Maps.Map map)
        {
            base.RemovedFromWorld(map);

            if (EntitySittingOnMe is PlayerEntity)
            {
                (EntitySittingOnMe as PlayerEntity).Stand();
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            var p = EntitySittingOnMe as PlayerEntity;
            if (p != null)
            {
                outmsg.Write(true);
                outmsg.Write((ulong)p.SteamID);
            }
            else outmsg.Write(false);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            // The reads must mirror NetworkSerialize: a boolean, then a 64-bit Steam ID only when
            // that boolean is true.
            if (inmsg.ReadBoolean() == true)
            {
                var player = NetworkUtils.GetPlayer((CSteamID)inmsg.ReadUInt64());
                if (player != null) player.Mount(this, "inBed", "getInBed", "getOutBed");
            }
        }
    }
}
