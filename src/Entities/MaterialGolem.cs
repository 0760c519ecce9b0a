/*
 * Builds an abstract golem mob whose material is set by _tileTypeID and _coveringType.
 * CanSpawnAtTile accepts only tiles of that material with room above, and ThrowClod picks its clod
 * kind from the same fields through the static GetNewClod. Each Update advances the emerge effect
 * player, counts down the throw cooldown and runs awareness and melee, then lets the host run
 * UpdateWithAI unless the golem is spawning or PooBrain is set. UpdateWithAI throws at middle
 * range and otherwise uses the shared wander-and-attack logic, while PerformActionHelper starts
 * the animations, the emerge burst and the throw. Eye and core bones get crit level -1, which
 * doubles the multiplier.
 */
using System;
using System.Collections.Generic;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// A golem that rises out of the ground it is made of (the subclasses set the material's
    /// sprites, tile and covering). It smashes what is near and throws clods of its material at
    /// what is far; its eye and xenite core are its weak points. A golem raised by a player is
    /// that player's pet and fights the creatures instead.
    /// </summary>
    abstract class MaterialGolem : RiggedMob
    {
        /// <summary>
        /// Bone names that GetBoneCritLevel marks as weak points (level -1). They are static, so
        /// reassigning one changes it for every golem type at once.
        /// </summary>
        protected static string _eyeString = "golem_eye";
        protected static string _coreString = "golem_xenite_core";

        /// <summary>
        /// A second animation player used only for the emerge overlay. Update advances it every
        /// tick, and DrawInWorld draws it over the rig while the spawn action is current.
        /// </summary>
        protected AnimationPlayer _fxAnimationPlayer = new AnimationPlayer();
        /// <summary>
        /// Hit points for a held weapon. They join BoneCollisionPoints only when an attack starts
        /// and _hasWeapon is set.
        /// </summary>
        protected List<BoneCollisionPoint> _weaponCollisionPoints = new List<BoneCollisionPoint>();
        protected bool _hasWeapon;
        protected int _tileTypeID;
        /// <summary>
        /// NULL lets CanSpawnAtTile accept any covering. GRASS makes ThrowClod pick grass clods
        /// whenever the tile ID check has not already picked stone or xenite.
        /// </summary>
        protected CoveringType _coveringType = CoveringType.NULL;
        protected string _particleString = "ParticleEffects/golem_emerge_dirtChunks";

        protected string _golemHeadSpriteName;
        protected string _golemBodySpriteName;
        protected string _golemBackFootSpriteName;
        protected string _golemFrontFootSpriteName;
        protected string _golemCoreSpriteName;
        protected string _golemFinger0SpriteName;
        protected string _golemFinger1SpriteName;
        protected string _golemFinger2SpriteName;
        protected string _golemHandSpriteName;

        private const float MELEE_RANGE = 60f;
        private const float THROW_RANGE = 500f;
        /// <summary>
        /// Milliseconds until the next throw. ThrowClod sets it to 3000 on the host, Update counts
        /// it down by elapsed time, and UpdateWithAI throws only once it is at or below zero, so a
        /// negative value just means ready.
        /// </summary>
        private int _clodCooldownMS;

        public MaterialGolem(string name)
            : base(name, 64, 96, 8f)
        {
            const string folder = "Animations/Mobs/Golem/golem_";
            AddAnimation("idle", ContentHandler.GetAnimation(folder + "idle"));
            AddAnimation("walk", ContentHandler.GetAnimation(folder + "walk"));
            AddAnimation("attack", ContentHandler.GetAnimation(folder + "attack"));
            AddAnimation("throw", ContentHandler.GetAnimation(folder + "throw"));
            AddAnimation("spawn", ContentHandler.GetAnimation(folder + "emerge"));
            AddAnimation("die", ContentHandler.GetAnimation(folder + "death"));
            _fxAnimationPlayer.AddAnimation("emerge", ContentHandler.GetAnimation(folder + "emerge_fx"));
            StartAnimation("idle");
            PlayPersistentAnimation("idle", 0.25f);

            // Shifts the rig origin by half the width and the full height (32, 96), so the rig
            // stands at the bottom middle of the 64 by 96 box.
            _animationOffsetX += 32;
            _animationOffsetY += 96;
            fp = 0.4f;
            ViewRange = 800f;
            HostileToPlayer = true;
            BoundingRadiusRough = 160;

            BoneCollisionPoint fist = new BoneCollisionPoint();
            fist.BoneName = "golem_hand_front";
            fist.CollisionPointTextureOffset = Vector2.Zero;
            BoneCollisionPoints.Add(fist);
        }

        /// <summary>A clod of the given material, thrown by a golem or a player's weapon.</summary>
        public static Projectile GetNewClod(ProjectileType projectileType, Vector2 pos, Vector2 velocity, LivingEntity owner)
        {
            string name;
            string spriteName;
            // Any type without its own case, DIRT_CLOD included, falls to the default dirt clod
            // rather than failing.
            switch (projectileType)
            {
                case ProjectileType.GRASS_CLOD:
                    name = "Grass Clod";
                    spriteName = "clod_grass";
                    break;
                case ProjectileType.STONE_CLOD:
                    name = "Stone Clod";
                    spriteName = "clod_stone";
                    break;
                case ProjectileType.XENITE_CLOD:
                    name = "Xenite Clod";
                    spriteName = "clod_xenite";
                    break;
                default:
                    name = "Dirt Clod";
                    spriteName = "clod_dirt";
                    break;
            }
            Rectangle bounds = ContentHandler.GetCompiledRectangle("SpriteSheets/InventorySpriteSheetMap", spriteName);
            return new Clod(name, bounds, pos.X, pos.Y, velocity, owner);
        }

        /// <summary>True on a solid tile of this golem's material with room above it.</summary>
        public bool CanSpawnAtTile(Map map, int tileX, int tileY)
        {
            Tile tile = map.GetTileUnsafe(tileX, tileY);
            if (tile.IsAir() || tile.TileID != _tileTypeID)
                return false;
            // A golem with a covering rises only from tiles with that same covering; one with NULL
            // ignores covering.
            if (_coveringType != CoveringType.NULL && tile.CoveringType != _coveringType)
                return false;
            // The test box is centred on a 32 px tile and stands on its top edge. For tileX 10,
            // tileY 5 and a 64 by 96 golem, x = 320 + 16 - 32 = 304 and y = 160 - 96 = 64.
            return map.CanEntityFit(new Rectangle(0, 0, Width, Height), tileX * 32 + 16 - Width / 2, tileY * 32 - Height, 0);
        }

        /// <summary>
        /// Takes the name from the bone when one is given, else from boneName. Only the eye and
        /// core names give -1; every other name gives 0.
        /// </summary>
        protected override int GetBoneCritLevel(Bone bone, string boneName)
        {
            string name = bone != null ? bone.Name : boneName;
            return name == _eyeString || name == _coreString ? -1 : 0;
        }

        /// <summary>Weak points (level -1) take double damage; the rest of the rock takes normal damage.</summary>
        protected override float GetCritMultiplier(int critLevel)
        {
            return critLevel == -1 ? 2f : 1f;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            _fxAnimationPlayer.Update(gameTime);
            if (Dying)
                return;

            if (_clodCooldownMS > 0)
                _clodCooldownMS -= gameTime.ElapsedGameTime.Milliseconds;

            UpdateAwareness(gameTime);
            UpdateMelee(gameTime);
            // The AI runs only on the host, never during the spawn action and not while PooBrain
            // is set.
            if (NetworkUtils.IsHost && !PooBrain && _curLivingEntityAction != LivingEntityAction.SPAWN)
            {
                UpdateWithAI(gameTime);
            }
            else if (_curLivingEntityAction == LivingEntityAction.SPAWN && fn >= fm)
            {
                PerformAction(LivingEntityAction.IDLE, 500, 500);
            }
        }

        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);

            if (Target != null && _clodCooldownMS <= 0 && fn >= fm && TargetStillValid(Target))
            {
                float distance = GeomUtils.distance(Target.CurGlobalCenter, CurGlobalCenter);
                // Throws only between 120 px (twice the melee range) and 500 px with a clear line.
                // A target in sight 300 px away gets a clod; one 100 px away is left to melee.
                if (distance > MELEE_RANGE * 2 && distance < THROW_RANGE && _map.IsLineOfSight(CurGlobalCenter, Target.CurGlobalCenter, null, false))
                {
                    // The throw action lasts 1200 ms and faces the target's side. Returning here
                    // skips the wander logic, so nothing replaces the throw in this tick.
                    PerformAction(Target.CurGlobalCenter.X > CurGlobalCenter.X ? LivingEntityAction.THROW_RIGHT : LivingEntityAction.THROW_LEFT, 1200, 1200);
                    return;
                }
            }
            UpdateWanderAndAttack(gameTime, MELEE_RANGE);
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            switch (livingEntityAction)
            {
                case LivingEntityAction.SPAWN:
                    isMoving = false;
                    _animationPlayer.StartAnimation("spawn", false);
                    _fxAnimationPlayer.StartAnimation("emerge", false);
                    ParticleHandler.TriggerManagedOnce(_particleString, new Vector2(CurGlobalCenter.X, Y + Height), ParticleDepth.OVER_LIGHTING, 0f, null, null, null);
                    break;
                case LivingEntityAction.THROW_LEFT:
                case LivingEntityAction.THROW_RIGHT:
                    // Facing follows the throw side, and the rig is flipped exactly when the golem
                    // faces right.
                    Direction = livingEntityAction == LivingEntityAction.THROW_RIGHT ? 1 : -1;
                    IsFlipped = Direction == 1;
                    isMoving = false;
                    _animationPlayer.TransitionToAnimation("throw", _defaultTransitionTime);
                    // The clod leaves at the start of the action, not at any frame of the throw
                    // animation.
                    ThrowClod();
                    break;
                case LivingEntityAction.ATTACK_LEFT:
                case LivingEntityAction.ATTACK_RIGHT:
                    base.PerformActionHelper(livingEntityAction);
                    if (_hasWeapon)
                    {
                        // Removing the weapon points before adding them again keeps repeated
                        // attacks from stacking duplicates in BoneCollisionPoints.
                        BoneCollisionPoints.RemoveAll(p => _weaponCollisionPoints.Contains(p));
                        BoneCollisionPoints.AddRange(_weaponCollisionPoints);
                    }
                    break;
                default:
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }

        /// <summary>Lobs a clod of its material at the target.</summary>
        private void ThrowClod()
        {
            // Only the host creates clods, and without a target there is nothing to aim at; in
            // both cases the cooldown is left untouched.
            if (Target == null || !NetworkUtils.IsHost)
                return;
            _clodCooldownMS = 3000;
            // The clod starts at the front hand. It is aimed on an arc for a tenth of normal
            // gravity at speed 12, then launched at that same speed along the angle.
            Vector2 start = GetGlobalBonePosition("golem_hand_front", Vector2.Zero);
            float angle = GeomUtils.GetLobbedAimAngleRad(start, Target.CurGlobalCenter, Physics.NORMAL_GRAVITY * 0.1f, 12f);
            Vector2 velocity = GeomUtils.angleRadToVector(angle) * 12f;
            // Picks the clod kind from the material: tile ID 3 gives stone and IDs of 300 and
            // above give xenite. Otherwise a GRASS covering gives grass and anything else gives
            // dirt.
            ProjectileType clodType = _tileTypeID == 3 ? ProjectileType.STONE_CLOD : (_tileTypeID >= 300 ? ProjectileType.XENITE_CLOD : (_coveringType == CoveringType.GRASS ? ProjectileType.GRASS_CLOD : ProjectileType.DIRT_CLOD));
            Clod clod = GetNewClod(clodType, start, velocity, this) as Clod;
            // Gravity is switched on so the clod follows the lobbed arc that the angle was
            // computed for.
            clod.EnableGravity();
            clod.EnableCollisions();
            EntityHandler.AddBottomProjectile(_map, clod);
        }

        protected override void StartDeath()
        {
            base.StartDeath();
            PerformAction(LivingEntityAction.DIE, 0, 0);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);
            if (_curLivingEntityAction == LivingEntityAction.SPAWN && !string.IsNullOrEmpty(_fxAnimationPlayer.CurrentAnimation))
            {
                // Uses the same map loop offset, animation offsets and mirroring as the body, so
                // the overlay lines up with the rig.
                float offsetX = _map != null ? _map.DetermineEntityLoopOffsetX(this) : 0f;
                _fxAnimationPlayer.Draw(spriteBatch, new Vector2(offsetX + DisplayPos.X + _animationOffsetX, DisplayPos.Y + _animationOffsetY),
                    IsRigMirrored(), false, 0f, Color.White, Vector2.One, SpaceGame.GetCamera().get_transformation());
            }
        }
    }
}
