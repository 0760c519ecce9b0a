/*
 * Fires a sticky, bouncing lobbed charge under half gravity that glows, trails a persistent
 * particle effect and explodes either 750 ms after it sticks or when its lifetime runs out.
 * Hitting certain static prefabs charges or stabilizes them instead, and on the host this consumes
 * the projectile. A derelict reflector mount's shield throws the charge back along the shield's
 * angle. A player holding a raised xenoid reflector can also bat it back, but only the local
 * player's machine recomputes the path and sends it over the network. Explosion power and range
 * default to 10 and 4 unless balance settings exist under this projectile's name.
 */
using Demina;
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
    class XeniteLobberProjectile : Projectile
    {
        static string _textureName = "xenite_lobber_projectile";
        static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        int LifeTime = 30000;
        Microsoft.Xna.Framework.Graphics.Texture2D _texture;

        static string _name = "Xenite Lobber Projectile";

        /// <summary>
        /// Reserved in the constructor so the trail in Update always refers to the same persistent
        /// effect.
        /// </summary>
        int _particleID;

        float _lightLevel;
        float _nextLightLevel;
        int _curTime;
        int _fuseTime;

        /// <summary>
        /// Defaults used when no balance entry exists for this name; both values feed every
        /// BetterExplosion call below.
        /// </summary>
        float _explosionPower = 10.0f;
        float _explosionRange = 4.0f;

        static float LIGHT_RANGE_LOWER_BOUND = 2.0f;
        static float LIGHT_RANGE_UPPER_BOUND = 4.0f;

        /// <summary>
        /// Ramps from 0 to 1 over the first second of Update and scales the light radius up to 5.
        /// </summary>
        float _lightPercent;

        public XeniteLobberProjectile(float x, float y, Microsoft.Xna.Framework.Vector2 velocity, LivingEntity owner) : base(_name, x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName), owner)
        {
            NoticesGravity = true;
            HarmsMobs = true;
            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName);
            // _bouncedEntity, Bounces and _isSticky are base-class flags. The fuse in Update waits
            // for the base _isStuck flag.
            _bouncedEntity = true;

            ProjectileType = ProjectileType.XENITE_LOBBER_PROJECTILE;


            _particleID = ParticleHandler.GetNextParticleID();

            ProjectileMaterial = ProjectileMaterial.METAL;

            // The base qualifier is needed because this class declares its own field named
            // LifeTime, which would otherwise be the one assigned.
            base.LifeTime = 13000;

            Bounces = true;
            // Balance settings replace the defaults only when an entry exists for this exact name.
            if (XML.Config.ProjectileBalanceSettingsByNameDict.ContainsKey(_name))
            {
                IO.ProjectileBalanceSettings settings = XML.Config.ProjectileBalanceSettingsByNameDict[_name];
                _explosionPower = settings.ExplosionPower;
                _explosionRange = settings.ExplosionRange;
            }
            // The hitbox is fixed at 10 by 10 whatever the sprite size, and findCorners is called
            // only after Width and Height are set.
            Width = 10;
            Height = 10;
            findCorners();
            GravityMod = 0.5f;
            _isSticky = true;
        }

        /// <summary>
        /// Reacts to seven prefab types and ignores any other static prefab. Every branch except
        /// the reflector mount changes prefab state and kills the projectile only on the host, so
        /// on a client those hits do nothing here.
        /// </summary>
        protected override void HitStaticPrefab(Prefabs.StaticPrefabs.StaticPrefab staticPrefab, Vector2 collisionPoint)
        {
            if (staticPrefab.StaticPrefabType == Prefabs.StaticPrefabs.StaticPrefabType.SPHERE_CAPACITOR)
            {
                Prefabs.StaticPrefabs.SP_XenoidCarrierSphereCapacitor sphereCapacitor = staticPrefab as Prefabs.StaticPrefabs.SP_XenoidCarrierSphereCapacitor;
                // A capacitor acting as a wall conduit charges on any hit. Otherwise only a hit on
                // its xenoid_carrier_sphere_capacitor bone counts, and missing that bone leaves
                // the projectile flying.
                if (sphereCapacitor.IsWallConduit())
                {
                    if (Network.NetworkUtils.IsHost)
                    {
                        IsDead = true;
                        sphereCapacitor.SetState("charge", true);
                        ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_lobber_capacitor_impact", collisionPoint, ParticleDepth.OVER_LIGHTING);
                    }
                }
                else
                {
                    Bone bone = sphereCapacitor.GetBoneAtPoint(collisionPoint, false);
                    if (bone != null)
                    {
                        if (bone.Name == "xenoid_carrier_sphere_capacitor")
                        {
                            if (Network.NetworkUtils.IsHost)
                            {
                                IsDead = true;
                                sphereCapacitor.SetState("charge", true);
                                ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_lobber_capacitor_impact", collisionPoint, ParticleDepth.OVER_LIGHTING);
                            }
                        }
                    }
                }
            }
            else if (staticPrefab.StaticPrefabType == Prefabs.StaticPrefabs.StaticPrefabType.XENOID_CARRIER_WALL_CONDUIT)
            {
                Prefabs.StaticPrefabs.SP_XenoidCarrierWallConduit wallConduit = staticPrefab as Prefabs.StaticPrefabs.SP_XenoidCarrierWallConduit;
                if (Network.NetworkUtils.IsHost)
                {
                    IsDead = true;
                    // Each hit toggles the conduit: idle becomes charged, and any other state goes
                    // back to idle.
                    if (wallConduit.State == "idle")
                    {
                        wallConduit.SetState("charged", true);
                    }
                    else
                    {
                        wallConduit.SetState("idle", true);
                    }
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_lobber_capacitor_impact", collisionPoint, ParticleDepth.OVER_LIGHTING);
                }
            }
            else if (staticPrefab.StaticPrefabType == Prefabs.StaticPrefabs.StaticPrefabType.XENOID_CARRIER_DERELICT_REFLECTOR_MOUNT)
            {
                Prefabs.StaticPrefabs.SP_XenoidCarrierDerelictReflectorMount otherPrefab = staticPrefab as Prefabs.StaticPrefabs.SP_XenoidCarrierDerelictReflectorMount;
                // Not gated on the host and does not kill the projectile. The projectile is moved
                // to the shield center plus the shield direction times range + 5, then takes the
                // shield direction times its old speed. For example, an old speed of 12 multiplies
                // the direction vector by 12.
                if (otherPrefab.CanReflectShield())
                {
                    if (otherPrefab.IsShieldAtPoint(collisionPoint))
                    {
                        otherPrefab.PlayReflectAnimation();
                        Vector2 shieldCenter = otherPrefab.Position + otherPrefab._shieldOffset;
                        Vector2 shootingAngle = GeomUtils.angleRadToVector(otherPrefab._shieldRotation);
                        Pos = shieldCenter + shootingAngle * (otherPrefab._range + 5);
                        float velocity = Velocity.Length();
                        Velocity = shootingAngle * velocity;

                        Audio.AudioHandler.PlayPositionalSoundFX("xenoid_reflector", Pos);
                    }
                }
            }
            else if (staticPrefab.StaticPrefabType == Prefabs.StaticPrefabs.StaticPrefabType.XENOID_CARRIER_MANUFACTURER_SE)
            {
                Prefabs.StaticPrefabs.SP_XenoidCarrierManufacturerSE otherPrefab = staticPrefab as Prefabs.StaticPrefabs.SP_XenoidCarrierManufacturerSE;
                // The four manufacturer quadrant branches differ only in their prefab type and the
                // crystal bone name they require.
                Bone bone = otherPrefab.GetBoneAtPoint(collisionPoint, false);
                if (bone != null)
                {
                    if (bone.Name == "xenoid_carrier_manufacturer_quadrant_SE_crystal")
                    {
                        if (Network.NetworkUtils.IsHost)
                        {
                            IsDead = true;
                            // unpowered_unstable becomes unpowered_stable and unstable becomes
                            // stabilize, while other states stay as they are. The Core, when
                            // present, is told the crystal was charged in every case.
                            if (otherPrefab.State == "unpowered_unstable")
                            {
                                otherPrefab.SetState("unpowered_stable", true);
                            }
                            else if (otherPrefab.State == "unstable")
                            {
                                otherPrefab.SetState("stabilize", true);
                            }
                            if (otherPrefab.Core != null)
                            {
                                otherPrefab.Core.CrystalCharged(otherPrefab);
                            }
                            ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_lobber_capacitor_impact", collisionPoint, ParticleDepth.OVER_LIGHTING);
                        }
                    }
                }
            }
            else if (staticPrefab.StaticPrefabType == Prefabs.StaticPrefabs.StaticPrefabType.XENOID_CARRIER_MANUFACTURER_SW)
            {
                Prefabs.StaticPrefabs.SP_XenoidCarrierManufacturerSW otherPrefab = staticPrefab as Prefabs.StaticPrefabs.SP_XenoidCarrierManufacturerSW;
                Bone bone = otherPrefab.GetBoneAtPoint(collisionPoint, false);
                if (bone != null)
                {
                    // Same state changes as the SE quadrant, but requiring the SW crystal bone.
                    if (bone.Name == "xenoid_carrier_manufacturer_quadrant_SW_crystal")
                    {
                        if (Network.NetworkUtils.IsHost)
                        {
                            IsDead = true;
                            if (otherPrefab.State == "unpowered_unstable")
                            {
                                otherPrefab.SetState("unpowered_stable", true);
                            }
                            else if (otherPrefab.State == "unstable")
                            {
                                otherPrefab.SetState("stabilize", true);
                            }
                            if (otherPrefab.Core != null)
                            {
                                otherPrefab.Core.CrystalCharged(otherPrefab);
                            }
                            ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_lobber_capacitor_impact", collisionPoint, ParticleDepth.OVER_LIGHTING);
                        }
                    }
                }
            }
            else if (staticPrefab.StaticPrefabType == Prefabs.StaticPrefabs.StaticPrefabType.XENOID_CARRIER_MANUFACTURER_NW)
            {
                Prefabs.StaticPrefabs.SP_XenoidCarrierManufacturerNW otherPrefab = staticPrefab as Prefabs.StaticPrefabs.SP_XenoidCarrierManufacturerNW;
                Bone bone = otherPrefab.GetBoneAtPoint(collisionPoint, false);
                if (bone != null)
                {
                    // Same state changes as the SE quadrant, but requiring the NW crystal bone.
                    if (bone.Name == "xenoid_carrier_manufacturer_quadrant_NW_crystal")
                    {
                        if (Network.NetworkUtils.IsHost)
                        {
                            IsDead = true;

                            if (otherPrefab.State == "unpowered_unstable")
                            {
                                otherPrefab.SetState("unpowered_stable", true);
                            }
                            else if (otherPrefab.State == "unstable")
                            {
                                otherPrefab.SetState("stabilize", true);
                            }
                            if (otherPrefab.Core != null)
                            {
                                otherPrefab.Core.CrystalCharged(otherPrefab);
                            }
                            ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_lobber_capacitor_impact", collisionPoint, ParticleDepth.OVER_LIGHTING);
                        }
                    }
                }
            }
            else if (staticPrefab.StaticPrefabType == Prefabs.StaticPrefabs.StaticPrefabType.XENOID_CARRIER_MANUFACTURER_NE)
            {
                Prefabs.StaticPrefabs.SP_XenoidCarrierManufacturerNE otherPrefab = staticPrefab as Prefabs.StaticPrefabs.SP_XenoidCarrierManufacturerNE;
                Bone bone = otherPrefab.GetBoneAtPoint(collisionPoint, false);
                if (bone != null)
                {
                    // Same state changes as the SE quadrant, but requiring the NE crystal bone.
                    if (bone.Name == "xenoid_carrier_manufacturer_quadrant_NE_crystal")
                    {
                        if (Network.NetworkUtils.IsHost)
                        {
                            IsDead = true;
                            if (otherPrefab.State == "unpowered_unstable")
                            {
                                otherPrefab.SetState("unpowered_stable", true);
                            }
                            else if (otherPrefab.State == "unstable")
                            {
                                otherPrefab.SetState("stabilize", true);
                            }
                            if (otherPrefab.Core != null)
                            {
                                otherPrefab.Core.CrystalCharged(otherPrefab);
                            }
                            ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_lobber_capacitor_impact", collisionPoint, ParticleDepth.OVER_LIGHTING);
                        }
                    }
                }
            }
        }

        public override void Update(Map map, Microsoft.Xna.Framework.GameTime gameTime)
        {
            // The base update runs first, and the light, fuse and trail below use the Pos it
            // leaves.
            base.Update(map, gameTime);
            // After 500 ms, _lightPercent is 0.5 and the light radius 2.5. It caps at 1, for a
            // radius of 5.
            _lightPercent += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f);
            if(_lightPercent > 1.0f)
            {
                _lightPercent = 1.0f;
            }
            map.NaiveLightRadiusDynamic(Pos + new Vector2(Width / 2, Height / 2), (_lightPercent) * 
                5);
            // The fuse counts only while stuck, using the frame's millisecond component. At 16 ms
            // frames it passes 750 on the 47th stuck frame (752).
            if (_isStuck)
            {
                _fuseTime += gameTime.ElapsedGameTime.Milliseconds;
                if (_fuseTime > 750)
                {
                    // The fourth argument is true only when the EnergyWeaponsBreakBlocks setting
                    // is 0.
                    _map.BetterExplosion(Pos, _explosionPower, _explosionRange, IO.Settings.EnergyWeaponsBreakBlocks == 0, null);
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_lobber_explosion", Pos + new Vector2(Width / 2, Height / 2), ParticleDepth.OVER_LIGHTING);
                    Audio.AudioHandler.PlayPositionalSoundFX("xenoid_lobber_explode", Pos);
                    IsDead = true;
                }
            }
            // The trail is re-triggered under the same ID every frame, including the frame the
            // projectile explodes.
            ParticleHandler.TriggerManagedPersistent(_particleID, "ParticleEffects/xenite_lobber_projectile",
                Pos + new Vector2(Width / 2, Height / 2), ParticleDepth.OVER_LIGHTING);
        }

        /// <summary>
        /// When the lifetime ends before the fuse fires, this gives the same explosion, particles
        /// and sound as the fuse in Update.
        /// </summary>
        protected override void LifetimeExpired()
        {
            base.LifetimeExpired();
            _map.BetterExplosion(Pos, _explosionPower, _explosionRange, IO.Settings.EnergyWeaponsBreakBlocks == 0, null);
            ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_lobber_explosion", Pos + new Vector2(Width / 2, Height / 2), 
                ParticleDepth.OVER_LIGHTING);
            Audio.AudioHandler.PlayPositionalSoundFX("xenoid_lobber_explode", Pos);
            IsDead = true;
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            // The base hit runs first, and the rest applies only when the entity is a player.
            base.HitLivingEntity(lE, collisionPoint);
            PlayerEntity player = lE as PlayerEntity;
            if(player != null)
            {
                SignsOfLife.Entities.Items.HeldItems.Gadgets.XenoidReflector xenoidReflector = null;
                if(player.HeldItem != null && player.HeldItem.NewInventoryItemType == InventoryItemType.XENOID_REFLECTOR)
                {
                    xenoidReflector = player.HeldItem as SignsOfLife.Entities.Items.HeldItems.Gadgets.XenoidReflector;
                }
                // A reflector in the quick slot takes precedence when both slots hold one.
                if (player._quickSlotHeldItem != null && player._quickSlotHeldItem.NewInventoryItemType == InventoryItemType.XENOID_REFLECTOR)
                {
                    xenoidReflector = player._quickSlotHeldItem as SignsOfLife.Entities.Items.HeldItems.Gadgets.XenoidReflector;
                }
                bool xenoReflected = false;
                // A reflect needs the player's _justHitRig flag and the reflector animation in
                // activeIdle, deploy or reflect. The animation then blends to reflect over 0.05.
                if (xenoidReflector != null && player._justHitRig)
                {
                    if (xenoidReflector._holdAnimationPlayer.CurrentAnimation == "activeIdle" ||
                        xenoidReflector._holdAnimationPlayer.CurrentAnimation == "deploy" ||
                        xenoidReflector._holdAnimationPlayer.CurrentAnimation == "reflect")
                    {
                        xenoReflected = true;
                        xenoidReflector._holdAnimationPlayer.TransitionToAnimation("reflect", 0.05f);
                    }
                }
                if (xenoReflected)
                {
                    // Only the local player's machine recomputes the path and sends it with
                    // SendPlayerShootProjectile. Other machines just kill their copy.
                    if (player == SpaceGame._playerEntity)
                    {
                        Vector2 forearm_front = xenoidReflector.GetGlobalBonePosition(player, "man_forearm_front", Vector2.Zero);
                        Vector2 upperarm_front = xenoidReflector.GetGlobalBonePosition(player, "man_upperarm_front", Vector2.Zero);

                        // The new travel direction runs from the front upper arm to the front
                        // forearm.
                        Vector2 angle = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(upperarm_front, forearm_front));

                        // After the step back, the projectile is placed 45 units from the forearm
                        // toward that point. It then leaves along the arm direction at its old
                        // speed.
                        Pos -= (Velocity); //get behind the projectile (hopefully)

                        Vector2 shootingAngle = GeomUtils.angleRadToVector(
                                                    GeomUtils.getAimAngleRad(
                                                        forearm_front,
                                                        Pos));
                        Pos = forearm_front + (shootingAngle * 45);
                        float velocity = Velocity.Length();
                        Velocity = angle * velocity;
                        Network.SteamNetworkClient.SendPlayerShootProjectile(player, this, true);
                    }
                    else
                    {
                        IsDead = true;
                    }
                    // The reflect sound plays on every machine that registers the reflect, at the
                    // final Pos.
                    SignsOfLife.Audio.AudioHandler.PlayPositionalSoundFX("xenoid_reflector", Pos);
                }
            }
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
        }

        public override void DrawInWorld(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // Dead projectiles are not drawn. DetermineEntityLoopOffsetX is called on the map
            // before the draw.
            if (!IsDead)
            {
                _map.DetermineEntityLoopOffsetX(this);
                // Drawn at Pos plus half the 10 by 10 hitbox and rotated from the velocity by
                // -atan2(vx, vy) minus about pi/2. It turns around the sprite's own center.
                spriteBatch.Draw(_texture, Pos + new Vector2(Width / 2, Height / 2), _spriteBounds, Microsoft.Xna.Framework.Color.White, 
                    -(float)Math.Atan2(_vel.X, _vel.Y) - 1.5707f, 
                    new Microsoft.Xna.Framework.Vector2(_spriteBounds.Width / 2f, _spriteBounds.Height / 2f), new Microsoft.Xna.Framework.Vector2(1, 1),
                    Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
            }
        }
    }
}
