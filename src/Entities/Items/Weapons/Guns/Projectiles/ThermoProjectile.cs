/*
 * Fires a gravity-affected glob in a cryo or heat variant that flies until it sticks to a living
 * entity or to the hangar airlock door, then stays in place showing a persistent freeze or fire
 * effect. Update moves the glob, sweeps the path it travelled this frame for entity hits, and
 * applies the variant's status effect on a hit. Once _stuck is set, every later Update skips all
 * motion. Collided handles the door. DrawInWorld draws the glob turned to its velocity, with its
 * opacity taken from LifeTime over MaxLifeTime.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class ThermoProjectile : Projectile
    {
        static string _cryoTextureName = "thermothrower_cryo_glob";
        static string _heatTextureName = "thermothrower_heat_glob";
        static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        static string _name = "ThermoProjectile";

        Microsoft.Xna.Framework.Graphics.Texture2D _texture;

        /// <summary>
        /// Set once the glob hits an entity or the airlock door, and nothing here clears it again.
        /// From then on Update only advances the lifetime and keeps the stuck effect playing.
        /// </summary>
        bool _stuck;
        /// <summary>
        /// Reserved once per projectile so that every frame's TriggerManagedPersistent call refers
        /// to the same managed effect.
        /// </summary>
        int _particeID;
        public bool _isCryo = true;

        /// <summary>
        /// The base gets an empty rectangle. The real sprite bounds, and Width and Height, are
        /// taken below from the cryo or heat sprite that isCryo selects.
        /// </summary>
        public ThermoProjectile(float x, float y, Microsoft.Xna.Framework.Vector2 velocity, LivingEntity owner, bool isCryo) : base(_name, x, y, velocity, new Microsoft.Xna.Framework.Rectangle(), owner)
        {
            NoticesGravity = true;
            HarmsMobs = true;
            HarmsPlayers = true;
            _texture = ContentHandler.GetTexture(_texturePath);
            ProjectileType = ProjectileType.BANGSNAP;

            _isCryo = isCryo;

            MinDamage = 1;
            MaxDamage = 1;
            ArmorPiercingPercent = 1.0f;

            if (isCryo)
            {
                _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _cryoTextureName);
            }
            else
            {
                _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _heatTextureName);
            }

            Width = _spriteBounds.Width;
            Height = _spriteBounds.Height;
            _particeID = ParticleHandler.GetNextParticleID();
        }

        public override void Update(Map map, Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Runs before the stuck check, so the lifetime keeps advancing while the glob sits
            // stuck.
            HandleLifetime(gameTime);
            if (_stuck)
            {
                // The effect is re-triggered every frame at the glob's center, (Width/2, Height/2)
                // past Pos. Only the heat variant also lights a radius of 8 around it.
                if (_isCryo)
                {
                    ParticleHandler.TriggerManagedPersistent(_particeID, "ParticleEffects/thermothrower_projectileCryo_freeze", Pos + new Microsoft.Xna.Framework.Vector2(Width / 2, Height / 2),
                        SignsOfLife.Particles.ParticleDepth.OVER_LIGHTING);
                }
                else
                {
                    ParticleHandler.TriggerManagedPersistent(_particeID, "ParticleEffects/thermothrower_projectileHeat_fire", Pos + new Microsoft.Xna.Framework.Vector2(Width / 2, Height / 2), 
                        SignsOfLife.Particles.ParticleDepth.OVER_LIGHTING);
                    map.LightRadiusSimple(Pos + new Microsoft.Xna.Framework.Vector2(Width / 2, Height / 2), 8.0f);
                }
                // Returning here skips movement, collisions and the world wrap below for the rest
                // of the projectile's life.
                return;
            }
            // The start position is saved before moving so that the sticky check below can sweep
            // the whole segment travelled this frame.
            lastX = (int)_pos.X;
            lastY = (int)_pos.Y;
            _mod = Microsoft.Xna.Framework.Vector2.Zero;

            HandleMovement(gameTime);
            Physics.ApplyGravity(this, 0.5f);
            if (IsOnGround())
            {
                Physics.ApplyFriction(this);
            }
            _mod += _vel;

            // The chunk is looked up from CurGlobalCenter, which GetGlobalCenter last refreshed at
            // the end of the previous Update.
            Chunk newChunk = _map.GetChunkAtPoint(CurGlobalCenter);
            CurChunk = newChunk;
            Physics.HandleTileCollisions(this);

            // Entity hits are tested only while nothing is attached yet.
            if (_attachedToDynamicEntity == null)
            {
                // Compares the center before movement with the center after it. Either a true
                // result or an attachment set by the check counts as a hit.
                bool alreadyAttached = CheckAccurateStickyEntityCollisions(new Vector2(lastX + Width / 2, lastY + Height / 2), Pos + new Vector2(Width / 2, Height / 2));
                if (_attachedToDynamicEntity != null || alreadyAttached)
                {
                    LivingEntity livingEntity = _attachedToDynamicEntity as LivingEntity;
                    if (livingEntity != null)
                    {
                        // Cryo applies SLOW and credits the owner without calling DealDamage. Heat
                        // applies FIRE, deals 5 ENERGY damage at the glob's center and credits the
                        // owner. A non-living attached entity gets no effect but still gets the
                        // impact particles and sticks the glob.
                        if (_isCryo)
                        {
                            livingEntity.AddStatusEffect(
                                StatusEffect.GetStatusEffectByType(
                                    StatusEffectType.SLOW,
                                    livingEntity,
                                    6000,
                                    0.9f,
                                    true,
                                    false)
                                );
                            livingEntity.DamagedByEntity(Owner);
                        }
                        else
                        {
                            livingEntity.AddStatusEffect(
                                StatusEffect.GetStatusEffectByType(
                                    StatusEffectType.FIRE,
                                    livingEntity,
                                    6000,
                                    3f,
                                    false,
                                    false)
                                );
                            livingEntity.DealDamage(5,
                                0, 1.0f, Owner, DamageType.ENERGY,
                                Pos + new Vector2(Width / 2, Height / 2));
                            livingEntity.DamagedByEntity(Owner);
                        }
                    }
                    
                    if (_isCryo)
                    {
                        ParticleHandler.TriggerManagedOnce("ParticleEffects/thermothrower_projectileCryo_impact", Pos + new Vector2(Width / 2, Height / 2),
                            ParticleDepth.UNDER_LIGHTING);
                    }
                    else
                    {
                        ParticleHandler.TriggerManagedOnce("ParticleEffects/thermothrower_projectileHeat_impact", Pos + new Vector2(Width / 2, Height / 2),
                            ParticleDepth.OVER_LIGHTING);
                    }
                    // Setting this makes the next Update take the early-return branch.
                    _stuck = true;
                }
            }
            //wrap around the world edges
            Rectangle worldBounds = map.GetWorldBounds();
            // Wraps x around the world width. With a width of 1000, X 1003 becomes 3 and X -4
            // becomes 996.
            if (X >= worldBounds.Width)
            {
                float difference = X - worldBounds.Width;
                X = difference;
            }
            if (X < 0)
            {
                X += worldBounds.Width;
            }

            GetGlobalCenter();
        }

        /// <summary>
        /// Only a tile holding the hangar airlock door makes the glob stick. Every collision, door
        /// or not, still goes on to the base handling afterwards.
        /// </summary>
        public override void Collided(IntPoint collidedTileLoc, BoxSide side, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            if (_map.GetStaticPrefabAtTile(collidedTileLoc, Prefabs.StaticPrefabs.StaticPrefabType.HEPHAESTUS_HANGAR_AIRLOCK_DOOR) != null)
            {
                if (_isCryo)
                {
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/thermothrower_projectileCryo_impact", Pos + new Vector2(Width / 2, Height / 2),
                        ParticleDepth.UNDER_LIGHTING);
                }
                else
                {
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/thermothrower_projectileHeat_impact", Pos + new Vector2(Width / 2, Height / 2),
                        ParticleDepth.OVER_LIGHTING);
                }
                // Pushes the glob half its width further along the impact direction. With velocity
                // (3, 4) and Width 8, the unit vector (0.6, 0.8) moves it by (2.4, 3.2).
                // DisplayPos is set as well so the drawn position matches at once.
                Microsoft.Xna.Framework.Vector2 normVelocityAtImpact = velocityAtImpact;
                normVelocityAtImpact.Normalize();
                Pos = Pos + (normVelocityAtImpact * (float)(Width / 2));
                DisplayPos = Pos;
                _stuck = true;
            }
            base.Collided(collidedTileLoc, side, velocityAtImpact, collisionPoint);
        }

        public override void DrawInWorld(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // Opacity is LifeTime over MaxLifeTime, so 500 of 1000 draws at half strength.
            // Rotation is -atan2(vx, vy) minus about pi/2, so velocity (0, 1) gives about -1.57,
            // turning around the sprite's center.
            float percent = (float)LifeTime / (float)MaxLifeTime;
            spriteBatch.Draw(_texture, new Microsoft.Xna.Framework.Vector2(X + Width / 2, Y + Height / 2), _spriteBounds, 
                Microsoft.Xna.Framework.Color.White * percent, -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f, new Microsoft.Xna.Framework.Vector2(Width / 2f, Height / 2f), new Microsoft.Xna.Framework.Vector2(1, 1), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
        }
    }
}
