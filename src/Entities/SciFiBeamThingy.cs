/*
 * Acts as an invisible, stationary barrier. The constructor computes an aimed velocity but then
 * zeroes it, so the entity stays where it spawns and harms neither mobs nor players. Each Update
 * refreshes a persistent shield particle effect and runs UpdateScience. UpdateScience scans a
 * radius of 256 for projectiles, manual particles from both lighting layers, and Arrow or
 * Throwable items about to cross the vertical line through its position within 100 above or below.
 * Crossing objects spawn a slow ProjectileBurnout carrying 3 percent of their velocity.
 * DrawInWorld draws nothing, so the particle effect is the only visual.
 */
using Newtonsoft.Json;
using System.Collections.Generic; 
using System.Linq;
using SignsOfLife.Entities.Items.HeldItems.Throwables;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class SciFiBeamThingy : Projectile
    {
        private static string _name = "Scifi Beam Thingy"; // Name of item (literal).

        private static string _texturePath = "SpriteSheets/InventorySpriteSheet"; // Used for loading up icon, sourced from Content Directory.
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap"; // Used for getting the bounding boxes for the Inventory Item sprites.

        private Texture2D _texture;
        /// <summary>
        /// The persistent particle ID is reserved once, so each Update moves the same shield effect
        /// to the current position.
        /// </summary>
        private int _pIDLaserShield;

        public SciFiBeamThingy(float x, float y, int width, int height, float rotation, DynamicEntity owner, float gunDamageModifier)
            : base(_name, x, y, width, height, owner, null, gunDamageModifier)
        {
            _speed = 9;

            Vector2 lookDirection = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(rotation) - 90);
            this.Velocity += lookDirection * _speed;

            this.ProjectileType = ProjectileType.ENERGY_EGG;

            NoticesGravity = false;
            HarmsMobs = false;
            HarmsPlayers = false;

            // This discards the aimed velocity added above, leaving the barrier at rest; 15000 is
            // used for both the current and the maximum lifetime.
            this.Velocity = Vector2.Zero;
            LifeTime = MaxLifeTime = 15000;

            MinDamage = 15;
            MaxDamage = 15;

            _texture = ContentHandler.GetTexture(_texturePath);
            _pIDLaserShield = ParticleHandler.GetNextParticleID();
        }

        public override void Update(SignsOfLife.Maps.Map map, GameTime gameTime)
        {
            base.Update(map, gameTime);

            ParticleHandler.TriggerManagedPersistent(this._pIDLaserShield, "ParticleEffects/laser_pistol_shield", this.Pos, ParticleDepth.OVER_LIGHTING);

            UpdateScience(gameTime);
        }

        public void UpdateScience(GameTime gameTime)
        {
            float yStart = Pos.Y - 100;
            float yEnd = Pos.Y + 100;
            float radius = 256;

            // An object is caught only if this step's X velocity carries it from one side of Pos.X
            // to the other. For example, with Pos.X 500, p.X 490 and VelX 20, the object reaches
            // 510 and is caught; an object exactly on the line or moving away is not.
            List<Projectile> projectlesInShield = EntityHandler.GetProjectilesWithin(Pos, radius);

            foreach (Projectile p in projectlesInShield)
            {
                if ((p.X < Pos.X && p.X + p.VelX > Pos.X) || (p.X > Pos.X && p.X + p.VelX < Pos.X))
                {
                    // The vertical band is open at both ends, from Pos.Y − 100 to Pos.Y + 100, so
                    // objects exactly 100 away are ignored.
                    if (p.Y > yStart && p.Y < yEnd)
                    {
                        // The caught projectile is snapped onto the barrier line before it is
                        // killed, so the burnout spawns on the line rather than short of it or
                        // past it.
                        p.X = Pos.X;
                        p.MakeDeadOrDying();

                        Projectile newProjectile = new ProjectileBurnout(p.X, p.Y, 0, 0, p.Rotation, Owner);
                        // The burnout keeps 3 percent of the original velocity, so (200, 0)
                        // becomes (6, 0); it takes the barrier's owner and is added to the caught
                        // projectile's own map.
                        newProjectile.Velocity = p.Velocity * 0.03f;
                        EntityHandler.AddTopProjectile(p._map, newProjectile);
                    }
                }
            }

            // Particles from both lighting layers are first collected into one list, so a single
            // crossing pass handles them all.
            List<ManualParticle> manualParticlesInShield = new List<ManualParticle>();

            foreach (ManualParticle mP in _map.AboveLightingManualParticles)
            {
                if (GeomUtils.isWithin(this.Pos.X, this.Pos.Y, mP.Position.X, mP.Position.Y, radius))
                {
                    manualParticlesInShield.Add(mP);
                }
            }

            foreach (ManualParticle mP in _map.BelowLightingManualParticles)
            {
                if (GeomUtils.isWithin(this.Pos.X, this.Pos.Y, mP.Position.X, mP.Position.Y, radius))
                {
                    manualParticlesInShield.Add(mP);
                }
            }

            foreach (ManualParticle mP in manualParticlesInShield)
            {
                if ((mP.X < this.Pos.X && mP.X + mP.Velocity.X > this.Pos.X) || (mP.X > this.Pos.X && mP.X + mP.Velocity.X < this.Pos.X))
                {
                    if (mP.Y > yStart && mP.Y < yEnd)
                    {
                        // As with projectiles, caught particles are snapped to the line, marked
                        // dead and replaced by a burnout built without rotation or owner
                        // arguments.
                        mP.X = this.Pos.X;
                        mP.IsDead = true;

                        Projectile newProjectile = new ProjectileBurnout(mP.X, mP.Y, 0, 0);
                        newProjectile.Velocity = mP.Velocity * 0.03f;
                        EntityHandler.AddTopProjectile(this._map, newProjectile);
                    }
                }
            }

            List<InventoryItem> inventoryItemsInShield = new List<InventoryItem>();

            // Only Arrow and Throwable items in the current chunk's nearby list are considered
            // here.
            foreach (InventoryItem item in CurChunk.NearbyItems)
            {
                if (item is Arrow || item is Throwable)
                {
                    if (GeomUtils.isWithin(this.Pos.X, this.Pos.Y, item.X, item.Y, radius))
                    {
                        inventoryItemsInShield.Add(item);
                    }
                }
            }

            foreach (InventoryItem item in inventoryItemsInShield)
            {
                if ((item.X < this.Pos.X && item.X + item.Velocity.X > this.Pos.X) || (item.X > this.Pos.X && item.X + item.Velocity.X < this.Pos.X))
                {
                    if (item.Y > yStart && item.Y < yEnd)
                    {
                        item.IsDead = true;

                        // Items are not snapped; the burnout spawns one velocity step ahead, at X
                        // + VelX, Y + VelY.
                        Projectile newProjectile = new ProjectileBurnout(item.X + item.Velocity.X, item.Y + item.Velocity.Y, 0, 0);
                        newProjectile.Velocity = item.Velocity * 0.03f;
                        EntityHandler.AddTopProjectile(this._map, newProjectile);
                    }
                }
            }

            // The list is reused for the second source, the local inventory item list, with the
            // same type and radius filter.
            inventoryItemsInShield.Clear();

            foreach (InventoryItem item in InventoryItem._localInventoryItems)
            {
                if (item is Arrow || item is Throwable)
                {
                    if (GeomUtils.isWithin(this.Pos.X, this.Pos.Y, item.X, item.Y, radius))
                    {
                        inventoryItemsInShield.Add(item);
                    }
                }
            }

            foreach (InventoryItem item in inventoryItemsInShield)
            {
                if ((item.X < this.Pos.X && item.X + item.Velocity.X > this.Pos.X) || (item.X > this.Pos.X && item.X + item.Velocity.X < this.Pos.X))
                {
                    if (item.Y > yStart && item.Y < yEnd)
                    {
                        // This pass spawns a burnout but leaves the item itself unchanged.
                        Projectile newProjectile = new ProjectileBurnout(item.X + item.Velocity.X, item.Y + item.Velocity.Y, 0, 0);
                        newProjectile.Velocity = item.Velocity * 0.03f;
                        EntityHandler.AddTopProjectile(this._map, newProjectile);
                    }
                }
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // No, don't actually draw this thing.
        }
    }
}
