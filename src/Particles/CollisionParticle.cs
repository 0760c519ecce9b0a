/*
 * Adds collision to the manual particle. Update repeats the base lifetime and interpolation steps,
 * then moves the particle in sub-steps across the 32-unit tile grid and either bounces it or
 * sticks it into the first solid tile. In the same update it can ignite campfires or items on the
 * host, be stopped by a raised shield, or attach to a bone of a player or mob it lands on, which
 * freezes it. HitTile, BouncedTile and HitLivingEntity are virtual hooks for subclasses. Once
 * frozen, later updates stop after the interpolation steps.
 */
using Demina;

namespace SignsOfLife.Particles
{
    internal class CollisionParticle : ManualParticle
    {
        /// <summary>
        /// The particle never hits the entity that released it, and when this is null every entity
        /// can be hit.
        /// </summary>
        private Entities.Entity _emittingEntity;
        public bool _bounces;
        public bool _ignites;
        /// <summary>
        /// Milliseconds counted toward the next ignite check; the count is reset after each check.
        /// </summary>
        public int _curIgniteCheckTime;
        public bool _slowRotation;
        public bool _sticksToMobs = true;
        public bool _sticksToPlayers = true;
        public bool _dieOnHit;
        /// <summary>
        /// The constructor resets this to zero, so every host update runs an ignite check.
        /// </summary>
        public int _igniteCheckTime = 500;
        /// <summary>
        /// These are the tile coordinates recorded by HitTile when the particle sticks.
        /// </summary>
        public int _hitTileX;
        public int _hitTileY;
        /// <summary>
        /// Offset stored for attachment and exposed as AttachedOffset.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 _attachOffset;

        public CollisionParticle(Entities.Entity emittingEntity, Microsoft.Xna.Framework.Vector2 position, Microsoft.Xna.Framework.Vector2 velocity, string particleName, int lifeTime) : base(position, velocity, particleName, lifeTime)
        {
            _emittingEntity = emittingEntity;
            _igniteCheckTime = 0;
        }

        /// <summary>
        /// Repeats ManualParticle.Update up to the freeze check without calling the base, so the
        /// fade-in and fade-out settings have no effect here.
        /// </summary>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, Maps.Map map)
        {
            _curTime += gameTime.ElapsedGameTime.Milliseconds;
            float progress = _curTime / (float)_lifeTime;
            if (progress >= 1f)
            {
                IsDead = true;
                return;
            }
            if (AffectedByGravity)
            {
                _velocity.Y += _gravity;
            }
            if (DoLerpScale)
            {
                _curScale = Microsoft.Xna.Framework.Vector2.Lerp(_startScale, _endScale, progress);
            }
            if (DoLerpColor)
            {
                _curColor = Microsoft.Xna.Framework.Color.Lerp(_startColor, _endColor, progress * _colorLerpMultiplier);
            }
            if (DoLerpAlpha)
            {
                _curAlpha = Microsoft.Xna.Framework.MathHelper.Lerp(_startAlpha, _endAlpha, progress);
            }
            // A particle frozen in an earlier frame, stuck in a tile or attached to an entity,
            // skips movement and every collision check below.
            if (_frozenPosition)
            {
                return;
            }
            // The move is split into steps of at most 32 units, the tile size used below, so a
            // fast particle cannot skip a tile: speed 70 gives ceil(70 / 32) = 3 steps of about
            // 23.3. At 32 or less it takes 2 steps.
            float speed = Velocity.Length();
            int steps = 2;
            if (speed > 32f)
            {
                steps = (int)System.Math.Ceiling((double)(speed / 32f));
            }
            Microsoft.Xna.Framework.Vector2 direction = Velocity;
            // At zero speed Normalize would yield NaN components, so it is skipped and the
            // direction stays zero.
            if (speed > 0f)
                direction.Normalize();
            float stepLength = speed / steps;
            for (int index = 0; index < steps; ++index)
            {
                Position += direction * stepLength;
                // Floor rather than a cast keeps negative positions in the correct tile.
                int x = (int)System.Math.Floor((double)(Position.X / 32f));
                int y = (int)System.Math.Floor((double)(Position.Y / 32f));
                if (!map.IsTileWalkable(x, y))
                {
                    // A bounce backs out of the solid tile, flips the dominant velocity axis and
                    // keeps 20 percent of the speed, and it stops the particle if less than 0.1 of
                    // vertical speed is left: (3, 0.4) flips to (-3, 0.4), damps to (-0.6, 0.08)
                    // and is then zeroed.
                    if (_bounces)
                    {
                        _slowRotation = true;
                        BouncedTile(map, x, y);
                        Position -= direction * stepLength;
                        if (System.Math.Abs(Velocity.X) > System.Math.Abs(Velocity.Y))
                            _velocity.X *= -1f;
                        else
                            _velocity.Y *= -1f;
                        _velocity.X *= 0.2f;
                        _velocity.Y *= 0.2f;
                        if (System.Math.Abs(Velocity.Y) < 0.100000001490116)
                            _velocity.X = 0.0f;
                        // Both branches end the step loop, so the rest of this frame's movement is
                        // dropped.
                        if (System.Math.Abs(Velocity.Y) >= 0.100000001490116)
                            break;
                        _velocity.Y = 0.0f;
                        break;
                    }
                    // Without bouncing, the particle stays inside the solid tile it reached, and
                    // HitTile decides whether it dies or sticks.
                    HitTile(map, x, y);
                    break;
                }
            }
            // Ignition is tried only on the host, once per _igniteCheckTime milliseconds, and a
            // successful ignite kills the particle.
            if (_ignites && Network.NetworkUtils.IsHost)
            {
                _curIgniteCheckTime += gameTime.ElapsedGameTime.Milliseconds;
                if (_curIgniteCheckTime >= _igniteCheckTime)
                {
                    _curIgniteCheckTime = 0;
                    if (Ignite(map))
                        _isDead = true;
                }
            }
            // These checks still run in the frame the particle hit a tile or died, because only a
            // freeze from an earlier frame returns early.
            if (_sticksToPlayers)
            {
                foreach (Entities.PlayerEntity player in map.Players)
                {
                    if (_emittingEntity == null || _emittingEntity != player)
                    {
                        bool blocked = false;
                        Entities.Items.HeldItems.Melee.Shields.Shield usingShield = player.GetUsingShield();
                        // If a blocking shield's bone passes isWithin with radius 32 against the
                        // particle, the shield absorbs it and it dies, but the loop goes on to the
                        // remaining players.
                        if (usingShield != null && usingShield.IsBlocking() && Utils.GeomUtils.isWithin(usingShield.GetGlobalBonePosition(player, "shield_wooden", Microsoft.Xna.Framework.Vector2.Zero), Position, 32f))
                        {
                            IsDead = true;
                            blocked = true;
                        }
                        // The particle damages, freezes and attaches only when a bone is found at
                        // the point, and the first player hit ends the loop.
                        if (!blocked && player.IsAtPointSemiOptimized(Position))
                        {
                            Bone point = player.GetBoneAtPoint(Position);
                            if (point != null)
                            {
                                HitLivingEntity(player);
                                FrozenPosition = true;
                                player.AttachParticleToBone(this, point);
                                break;
                            }
                        }
                    }
                }
            }
            // Only mobs listed by the chunk under the particle are tested, so with no chunk there
            // mob collision is skipped.
            if (_sticksToMobs)
            {
                Maps.Chunk chunk = map.GetChunkAtPoint(Position);
                if (chunk != null)
                {
                    foreach (Entities.LivingEntity mob in chunk.NearbyMobs)
                    {
                        if (_emittingEntity == null || _emittingEntity != mob)
                        {
                            // Rigged mobs pass a rough radius test and then need a bone at the
                            // point, and Spriter mobs use their own radius test, bone lookup and
                            // attach call.
                            if (mob is Entities.RiggedEntity)
                            {
                                Entities.RiggedEntity riggedEntity = mob as Entities.RiggedEntity;
                                Entities.Mobs.SpriterMob spriterMob = riggedEntity as Entities.Mobs.SpriterMob;
                                if (spriterMob != null)
                                {
                                    if (spriterMob.IsWithinRoughBoundingRadius(Position))
                                    {
                                        Spriter.SpriterBoneData spriterBoneDataAtPoint = spriterMob.GetSpriterBoneDataAtPoint(Position);
                                        if (spriterBoneDataAtPoint != null)
                                        {
                                            HitLivingEntity(mob);
                                            FrozenPosition = true;
                                            spriterMob.SpriterAttachParticleToBone(this, spriterBoneDataAtPoint);
                                            break;
                                        }
                                    }
                                }
                                else if (Utils.GeomUtils.isWithin(mob.CurGlobalCenter, Position, (float)mob.BoundingRadiusRough))
                                {
                                    Bone point = riggedEntity.GetBoneAtPoint(Position);
                                    if (point != null)
                                    {
                                        HitLivingEntity(mob);
                                        FrozenPosition = true;
                                        riggedEntity.AttachParticleToBone(this, point);
                                        break;
                                    }
                                }
                            }
                            else if (mob is Entities.SpriteAnimatedDynamicEntity)
                            {
                                Entities.SpriteAnimatedDynamicEntity animatedDynamicEntity = mob as Entities.SpriteAnimatedDynamicEntity;
                                if (animatedDynamicEntity.IsAtPointSemiOptimized(Position))
                                {
                                    animatedDynamicEntity.AttachParticle(this);
                                    FrozenPosition = true;
                                    HitLivingEntity(animatedDynamicEntity);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only on the host and returns true on the first thing it lights, trying unlit
        /// campfires in the particle's chunk before igniteable items. A campfire lights only when
        /// it contains the particle, is not in the "lit" state, and has fuel remaining or valid
        /// fuel.
        /// </summary>
        public bool Ignite(Maps.Map map)
        {
            if (!Network.NetworkUtils.IsHost)
            {
                return false;
            }
            Maps.Chunk chunk = map.GetChunkAtPoint(Position);
            if (chunk != null)
            {
                foreach (Prefabs.StaticPrefabs.StaticPrefab staticPrefab in chunk.StaticPrefabs)
                {
                    if (staticPrefab is Prefabs.StaticPrefabs.SP_Campfire)
                    {
                        Prefabs.StaticPrefabs.SP_Campfire campfire = staticPrefab as Prefabs.StaticPrefabs.SP_Campfire;
                        if (!campfire._lit)
                        {
                            if (campfire.IsWithinSimpleBounds(this.Position, 0))
                            {
                                if (campfire.State != "lit")
                                {
                                    if (campfire._campfireGump._fuelRemaining > 0 || campfire._campfireGump.IsFuelValid())
                                    {
                                        campfire._campfireGump.TakeButtonActions(true);
                                        campfire.SetState("lit", true, 0);
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                // An igniteable item at the particle's position gets a LIGHT action, and the
                // particle marks itself dead here as well as through Update's result.
                foreach (Entities.Items.InventoryItem inventoryItem in chunk.NearbyItems)
                {
                    if (inventoryItem.CanIgnite())
                    {
                        if (inventoryItem.IsAtPointInWorld(map, Position))
                        {
                            inventoryItem.DoItemAction(Entities.Items.ItemAction.LIGHT, false, Microsoft.Xna.Framework.Vector2.Zero, 0, null);
                            _isDead = true;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// With _dieOnHit any tile contact kills the particle and nothing is ignited. Otherwise it
        /// freezes, records the tile and, unless connected to a remote server, calls IgniteTile on
        /// it.
        /// </summary>
        public virtual void HitTile(Maps.Map map, int tileX, int tileY)
        {
            if (_dieOnHit)
            {
                IsDead = true;
                return;
            }
            FrozenPosition = true;
            _hitTileX = tileX;
            _hitTileY = tileY;
            if (_ignites && !Network.NetworkUtils.IsConnectedToRemoteServer)
            {
                map.IgniteTile(tileX, tileY, 5000);
            }
        }

        /// <summary>
        /// Each bounce of an igniting particle, when not connected to a remote server, has a 0.5
        /// percent chance to burn grass: the covering is removed and written back, the particle
        /// dies and the tile is ignited.
        /// </summary>
        public virtual void BouncedTile(Maps.Map map, int tileX, int tileY)
        {
            if (!Network.NetworkUtils.IsConnectedToRemoteServer)
            {
                if (_ignites)
                {
                    if (Utils.MathUtils.random.NextDouble() < 0.005)
                    {
                        var tile = map.GetTileUnsafe(tileX, tileY);
                        if (!tile.IsAir())
                        {
                            if (tile.CoveringType == Types.CoveringType.GRASS)
                            {
                                tile.CoveringType = Types.CoveringType.NULL;
                                map.SetTile(tileX, tileY, tile, true);
                                IsDead = true;
                                map.IgniteTile(tileX, tileY, 5000);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only igniting particles have an effect: any hit entity takes 0.1 heat damage credited to
        /// SpaceGame._playerEntity, and sheep also get a fire status effect.
        /// </summary>
        public virtual void HitLivingEntity(Entities.LivingEntity livingEntity)
        {
            if (_ignites)
            {
                if (livingEntity.LivingEntityType == Entities.LivingEntityType.SHEEP)
                {
                    livingEntity.AddStatusEffect(Entities.StatusEffects.StatusEffect.GetStatusEffectByType(Entities.StatusEffects.StatusEffectType.FIRE, livingEntity, 2000f, 2f, false, false));
                }
                livingEntity.DamagedByDirectDamage(SpaceGame._playerEntity, 0.1f, Position, Entities.DamageType.HEAT);
            }
        }

        public Microsoft.Xna.Framework.Vector2 AttachedOffset { get { return _attachOffset; } set { _attachOffset = value; } }
    }
}
