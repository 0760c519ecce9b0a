/*
 * Fires a harmless bolt that plants a XenoidTotem on the tile it strikes. On collision it works
 * out a rotation byte from the struck side. A world-owned bolt skips placement if a world-owned
 * totem already stands within 32 pixels; otherwise the bolt places a new totem against the solid
 * tile and makes it emerge. For a player owner, the new totem replaces any earlier totem among the
 * player's pets and takes the element set through SetTotemType. If SetTotemType was never called,
 * the enum's default value is used.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.MagicStructures;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class TotemBolt : MagicProjectile
    {
        private XeniteSymbol _totemType;

        public TotemBolt(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner, 
            LivingEntity target, int alienEnergyValue, float damageMod)
            : base(spell, map, x, y, velocity, owner, target, alienEnergyValue, damageMod)
        {
            HarmsMobs = false;
            HarmsPlayers = false;
            NoticesGravity = false;
            CollidesWithGround = true;
        }

        protected override void ExplodeFX()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/spell_totem_projectile_impact", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING);
        }

        protected override void HandleDurationFX()
        {
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spell_totem_projectile", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING);
        }

        public void SetTotemType(XeniteSymbol element)
        {
            _totemType = element;
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, 
            Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            // LEFT maps to 1, RIGHT to 3 and TOP to 2; any other side, BOTTOM included, keeps 0.
            // The byte is applied only to player-owned totems.
            var totemRotByte = (byte)0;

            switch (collidedSide)
            {
                case BoxSide.LEFT:
                    totemRotByte = 1;
                    break;
                case BoxSide.RIGHT:
                    totemRotByte = 3;
                    break;
                case BoxSide.TOP:
                    totemRotByte = 2;
                    break;
            }

            var chunk = _map.GetChunkAtPoint(collisionPoint);
            // Without a chunk there is no mob list to search, so no totem is placed.
            if(chunk == null)
            {
                return;
            }


            var nearbyTotems = 0;
            // The nearby-totem count is taken only for world-owned bolts, so a player's bolt
            // always goes on to the tile check.
            if (this.Owner == null || this.Owner == LivingEntity.World)
            {
                foreach (var item in chunk.NearbyMobs)
                {
                    if (item is XenoidTotem xt)
                    {
                        if (xt.Owner == null || xt.Owner == LivingEntity.World)
                        {
                            if (GeomUtils.isWithin(collisionPoint, item.CurGlobalCenter, 32))
                            {
                                nearbyTotems++;
                            }
                        }
                    }
                }
            }

            if (nearbyTotems < 1)
            {
                var tile = _map.GetTileUnsafe(collidedTileLoc.X, collidedTileLoc.Y);
                if (!tile.IsAir())
                {
                    var totem = new XenoidTotem();

                    // Default placement centers the totem on the tile and puts its bottom on the
                    // tile's top edge. Example: tile (10,5) with a 32x48 totem gives (320,112);
                    // RIGHT gives (288,152), LEFT (352,152) and TOP (320,176).
                    var pos = new Vector2(collidedTileLoc.X * 32 + 16, collidedTileLoc.Y * 32) - new Vector2(totem.Width / 2, totem.Height);

                    if(collidedSide == BoxSide.RIGHT)
                    {
                        pos = new Vector2(collidedTileLoc.X * 32 - totem.Width, collidedTileLoc.Y * 32 + 16 - totem.Height / 2);
                    }

                    if (collidedSide == BoxSide.LEFT)
                    {
                        pos = new Vector2(collidedTileLoc.X * 32 + totem.Width, collidedTileLoc.Y * 32 + 16 - totem.Height / 2);
                    }

                    if (collidedSide == BoxSide.TOP)
                    {
                        pos = new Vector2(collidedTileLoc.X * 32 + 16 - totem.Width / 2, collidedTileLoc.Y * 32 + 32 - 16);
                    }

                    totem.Pos = pos;
                    _map.AddMobToWorld(totem, true);
                    totem.PerformAction(LivingEntityAction.EMERGE, 1000, 1000);

                    if (this.Owner is PlayerEntity pe)
                    {
                        // Walks backwards so RemoveAt does not skip entries. Afterwards no earlier
                        // XENOID_TOTEM pet remains; removed totems leave the Pets list only, not
                        // the map.
                        for (int i = pe.Pets.Count - 1; i >= 0; i--)
                        {
                            if(pe.Pets[i].LivingEntityType == LivingEntityType.XENOID_TOTEM)
                            {
                                pe.Pets.RemoveAt(i);
                            }
                        }

                        pe.Pets.Add(totem);
                        totem.Owner = pe;
                        totem.SetOwner(pe);
                        totem.SetTotemType(_totemType);
                        totem.OwnerUUID = pe.PlayerUUID;
                        totem.RotByte = totemRotByte;
                    }
                }
            }
        }
    }
}
