/*
 * A gravity-affected, harmless bolt that raises a material golem from the ground tile it strikes.
 * The base collision runs first. A bolt with no owner, or owned by the world, is blocked if a
 * world-owned MaterialGolem is already within 1000 units of the impact. Otherwise the tile's ID
 * and covering choose the golem type, and the golem is placed standing on that tile and added to
 * the map. When a player cast the bolt, the golem becomes that player's pet.
 */
using Microsoft.Xna.Framework;

using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Entities.Mobs.Golems;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class AnimateMaterialGolemBolt : Entities.Items.Weapons.Guns.Projectiles.MagicProjectile
    {
        public AnimateMaterialGolemBolt(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner, LivingEntity target, int alienEnergyValue, float damageMod) : base(spell, map, x, y, velocity, owner, target, alienEnergyValue, damageMod)
        {
            HarmsMobs = false;
            HarmsPlayers = false;
            NoticesGravity = true;

            CollidesWithGround = true;
        }

        protected override void ExplodeFX()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/spell_animate_matter_impact", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING, 0, null, null, null);
        }

        protected override void HandleDurationFX()
        {
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spell_animate_matter", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING, 0, null, null, null);
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

            // With no chunk at the impact point, the nearby-mob list can't be read, so the method
            // stops without spawning anything.
            Chunk cC = _map.GetChunkAtPoint(collisionPoint);
            if (cC == null) return;
            int nearbyMaterialGolemsCount = 0;
            // The count is only gathered for bolts with no owner or owned by the world, so a
            // player-cast bolt always goes on to attempt a spawn.
            if (Owner == null || Owner == LivingEntity.World)
            {
                foreach (LivingEntity mob in cC.NearbyMobs)
                {
                    MaterialGolem golem = mob as MaterialGolem;
                    if (golem != null)
                    {
                        if (golem.Owner == null || golem.Owner == LivingEntity.World)
                        {
                            if (GeomUtils.isWithin(collisionPoint, mob.CurGlobalCenter, 1000))
                            {
                                nearbyMaterialGolemsCount++;
                            }
                        }
                    }
                }
            }

            // Any qualifying nearby golem blocks the spawn.
            if (nearbyMaterialGolemsCount < 1)
            {
                Tile tCollidedWith = _map.GetTileUnsafe(collidedTileLoc.X, collidedTileLoc.Y);
                // An air tile gives no material, so nothing spawns.
                if (!tCollidedWith.IsAir())
                {
                    MaterialGolem golem = null;
                    // Tile ID 2 yields grass or dirt depending on its covering, 3 yields stone,
                    // and 300 to 325 inclusive yield xenite. Any other tile leaves golem null and
                    // nothing spawns.
                    if (tCollidedWith.TileID == 2)
                    {
                        if (tCollidedWith.CoveringType == CoveringType.GRASS)
                        {
                            golem = new GrassGolem();
                        }
                        else
                        {
                            golem = new DirtGolem();
                        }
                    }
                    else if (tCollidedWith.TileID == 3)
                    {
                        golem = new StoneGolem();
                    }
                    else if (tCollidedWith.TileID >= 300 && tCollidedWith.TileID <= 325)
                    {
                        golem = new XeniteGolem();
                    }

                    if (golem != null)
                    {
                        if (golem.CanSpawnAtTile(_map, collidedTileLoc.X, collidedTileLoc.Y))
                        {
                            // Tiles are 32 units wide. This centres the golem horizontally on the
                            // tile and sets its bottom on the tile's top edge. For example, tile
                            // (10,5) with a 64×96 golem gives (336,160) − (32,96) = (304,64).
                            Vector2 golemPos = new Vector2(collidedTileLoc.X * 32 + 16, collidedTileLoc.Y * 32) - new Vector2(golem.Width / 2, golem.Height);
                            golem.Pos = golemPos;
                            // The golem is added to the world before it is linked to a player, so
                            // it exists on the map even when no player owner is found.
                            _map.AddMobToWorld(golem, true, false);
                            golem.PerformAction(LivingEntityAction.SPAWN, 5000, 5000);

                            PlayerEntity player = Owner as PlayerEntity;
                            if (player != null)
                            {
                                // The pet list, Owner and OwnerUUID are all set together so that
                                // the golem and the player refer to each other.
                                player.Pets.Add(golem);
                                golem.Owner = player;
                                golem.OwnerUUID = player.PlayerUUID;
                            }
                        }
                    }
                }
            }
        }
    }
}
