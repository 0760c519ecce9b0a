/*
 * Turns a held stack into thrown pieces and runs each piece's flight. Primary attack start, update
 * and stop must come in that order: StartPull zeroes the wind-up, UpdatePull adds frame time
 * capped at one second, and ReleasePull throws only if a pull was started. Throw splits one piece
 * off, places it at the hand with a velocity, and Thrown arms its flight flags. While flying,
 * Update spins the piece, records trail points and tests creatures, and Collided or Shatter end
 * the flight.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NLua;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables
{
    /// <summary>
    /// A held item that is thrown: holding the primary attack winds the throw up, releasing it
    /// throws one piece of the stack toward the cursor with the wound-up power. While in flight
    /// it spins and, if it hits mobs, damages the first one it touches.
    /// </summary>
    abstract class Throwable : HeldItem
    {
        /// <summary>
        /// Wind-up time that gives full power; holding longer adds nothing.
        /// </summary>
        const float MAX_PULL_TIME_MS = 1000f;
        /// <summary>
        /// Throw speed is a Lerp between these by the pull fraction: a 500 ms pull gives 4 + 0.5 ×
        /// 10 = 9 along the aim.
        /// </summary>
        const float MIN_THROW_POWER = 4f;
        const float MAX_THROW_POWER = 14f;

        protected bool _pulling;
        protected float _pullTime;
        /// <summary>
        /// Set only while a piece is flying; Update, HitLivingEntity and the subclasses' hit
        /// handling act only while it is set.
        /// </summary>
        public bool _thrown;
        public bool _itsSpinnin;
        public bool _isColliding;
        public bool _isAttached;
        protected bool _hitsMobs;
        protected LuaTable _heldItemLuaTable;

        /// <summary>
        /// Recent positions while flying, for trails: X, Y position, Z rotation, W alpha.
        /// </summary>
        protected List<Vector4> _previousPositionsRotationsAndAlpha = new List<Vector4>();

        public List<LivingEntityType> IgnoreLivingEntityTypes;
        public List<string> IgnoreLivingEntityTypeNames { get; set; }
        public bool CanBeLitWithReload;

        public LuaFunction Func_HitBlock;
        public LuaFunction Func_HitCreature;
        public LuaFunction Func_UpdateInWorld;
        public LuaFunction Func_RemovedFromWorld;

        public Throwable()
        {
            Stackable = true;
            Category = "Throwable";
        }

        public Throwable(string itemSpriteName) : base(itemSpriteName)
        {
            Stackable = true;
            Category = "Throwable";
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStart(playerEntity);
            StartPull();
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);
            UpdatePull(gameTime);
        }

        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStop(playerEntity);
            ReleasePull(playerEntity);
        }

        public override InventoryItem Clone()
        {
            // A fresh trail list and cleared flight and pull flags are set, so the new piece does
            // not carry the stack's trail or flight state.
            Throwable clone = (Throwable)base.Clone();
            clone._previousPositionsRotationsAndAlpha = new List<Vector4>();
            clone._thrown = false;
            clone._pulling = false;
            return clone;
        }

        protected void StartPull()
        {
            _pulling = true;
            _pullTime = 0;
        }

        protected void UpdatePull(GameTime gameTime)
        {
            if (_pulling)
            {
                // Clamped at MAX_PULL_TIME_MS, so the power in Throw never passes MAX_THROW_POWER.
                _pullTime = Math.Min(MAX_PULL_TIME_MS, _pullTime + (float)gameTime.ElapsedGameTime.TotalMilliseconds);
            }
        }

        protected void ReleasePull(PlayerEntity playerEntity)
        {
            if (_pulling)
            {
                // Cleared before Throw so a second stop cannot throw again; _pullTime is read
                // inside Throw, so it is zeroed only afterwards.
                _pulling = false;
                Throw(playerEntity);
                _pullTime = 0;
            }
        }

        public override void Reset()
        {
            base.Reset();
            _pulling = false;
            _pullTime = 0;
        }

        /// <summary>
        /// Throws one piece from the player's hand toward the cursor. A stack keeps the rest in
        /// the hand; the last piece itself leaves the inventory.
        /// </summary>
        protected void Throw(PlayerEntity playerEntity)
        {
            // The throw is carried out only for the local player, and only while that player is on
            // a map.
            if (playerEntity != SpaceGame._playerEntity || playerEntity.Map == null)
            {
                return;
            }
            Map map = playerEntity.Map;

            Vector2 spawnPos = GetGlobalBonePosition(playerEntity, playerEntity._frontHandBoneName, Vector2.Zero);
            // A zero bone position is taken as no hand found, and the piece starts from the
            // player's centre instead.
            if (spawnPos == Vector2.Zero)
            {
                spawnPos = playerEntity.CurGlobalCenter;
            }
            Vector2 mouseGlobal = GetMouseGlobalPosition(map);
            Vector2 aim = mouseGlobal - spawnPos;
            // With the cursor exactly on the spawn point, the piece goes straight ahead in the
            // facing direction rather than normalizing a zero vector.
            if (aim == Vector2.Zero)
            {
                aim = new Vector2(playerEntity.IsFlipped ? -1 : 1, 0);
            }
            aim.Normalize();
            float power = MathHelper.Lerp(MIN_THROW_POWER, MAX_THROW_POWER, _pullTime / MAX_PULL_TIME_MS);

            Throwable thrownItem = this;
            // With more than one piece, a clone flies and the held stack shrinks by one; with the
            // last piece, this object itself leaves the inventory and flies.
            if (Amount > 1)
            {
                thrownItem = Clone() as Throwable;
                if (thrownItem == null)
                {
                    return;
                }
                Amount -= 1;
            }
            else
            {
                playerEntity.GetInventory().RemoveItem(this, true, -1, false);
            }

            thrownItem.Amount = 1;
            thrownItem.Owner = playerEntity;
            thrownItem.X = spawnPos.X - thrownItem.Width / 2f;
            thrownItem.Y = spawnPos.Y - thrownItem.Height / 2f;
            thrownItem.DisplayPos = thrownItem.Pos;
            // The player's own velocity is added, so a throw while running carries the run's
            // speed.
            thrownItem.Velocity = aim * power + playerEntity.Velocity;
            thrownItem.Thrown(this);
            map.ManagedAddItem(thrownItem);
        }

        /// <summary>
        /// Called on the piece that was thrown; parentStack is the stack it came from.
        /// </summary>
        public virtual void Thrown(InventoryItem parentStack)
        {
            _isColliding = false;
            _isAttached = false;
            _thrown = true;
            _shot = true;
            _itsSpinnin = true;
            Floating = false;
            _previousPositionsRotationsAndAlpha.Clear();
        }

        public virtual void ResetThrowableFirework()
        {
            _thrown = false;
            _shot = false;
            _itsSpinnin = false;
            _rotation = 0;
        }

        public virtual void LightWithReload()
        {
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            if (!IsInWorld || !_thrown)
            {
                return;
            }

            if (_itsSpinnin)
            {
                // Spin follows horizontal speed: VelX 10 turns the piece 0.5 radian per update,
                // its sign giving the direction.
                _rotation += VelX * 0.05f;
            }
            _previousPositionsRotationsAndAlpha.Add(new Vector4(DisplayPos.X, DisplayPos.Y, _rotation, 1f));
            // Each trail point fades out over 150 ms of game time; walking backwards keeps
            // RemoveAt from skipping the next entry.
            for (int i = _previousPositionsRotationsAndAlpha.Count - 1; i >= 0; i--)
            {
                Vector4 posRotAlpha = _previousPositionsRotationsAndAlpha[i];
                posRotAlpha.W -= (float)gameTime.ElapsedGameTime.TotalMilliseconds / 150f;
                if (posRotAlpha.W <= 0)
                {
                    _previousPositionsRotationsAndAlpha.RemoveAt(i);
                }
                else
                {
                    _previousPositionsRotationsAndAlpha[i] = posRotAlpha;
                }
            }

            if (_hitsMobs && CurChunk != null)
            {
                // A copy of the chunk's mob list is walked, so the list may change during a hit;
                // at most one creature, the first under the piece's centre, is hit per update.
                foreach (LivingEntity livingEntity in new List<LivingEntity>(CurChunk.NearbyMobs))
                {
                    if (livingEntity == Owner || livingEntity.IsDead || livingEntity.Dying)
                    {
                        continue;
                    }
                    if (livingEntity.IsPointColliding((int)CurGlobalCenter.X, (int)CurGlobalCenter.Y))
                    {
                        HitLivingEntity(livingEntity);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A flying piece deals a roll between MinDamage and MaxDamage and bounces off.
        /// </summary>
        protected virtual void HitLivingEntity(LivingEntity livingEntity)
        {
            if (!_thrown)
            {
                return;
            }
            if (MaxDamage > 0)
            {
                // Uniform between MinDamage and MaxDamage: Min 1 and Max 1 always give 1, and a
                // Max below Min gives Min.
                float damage = MinDamage + (float)MathUtils.random.NextDouble() * Math.Max(0f, MaxDamage - MinDamage);
                DynamicEntity damager = Owner ?? LivingEntity.World;
                livingEntity.DamagedByDirectDamage(damager, damage, CurGlobalCenter, DamageType.PHYSICAL);
            }
            // A hit ends the flight, so the piece cannot hit again: it stops spinning and bounces
            // back at a quarter of its horizontal speed.
            _thrown = false;
            _itsSpinnin = false;
            VelX = -VelX * 0.25f;
        }

        public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            // Read before the base call, so the block callback fires only for a piece that was
            // flying at impact.
            bool wasThrown = _thrown;
            base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            if (wasThrown && Func_HitBlock != null)
            {
                Func_HitBlock.Call(_heldItemLuaTable, collidedTileLoc.X, collidedTileLoc.Y);
            }
            // Landing on a bottom side ends the flight and levels the piece; a side or top hit
            // leaves it flying.
            if (collidedSide == BoxSide.BOTTOM)
            {
                _thrown = false;
                _itsSpinnin = false;
                _shot = false;
                _rotation = 0;
            }
        }

        /// <summary>
        /// Breaks the piece: it leaves the world. Subclasses add their effects first.
        /// </summary>
        public virtual void Shatter(Map map, Vector2 centerPos)
        {
            // The piece is marked dead even when it is not in the world; the map removal happens
            // only when it is.
            _thrown = false;
            _shot = false;
            IsDead = true;
            if (map != null && IsInWorld)
            {
                map.RemoveItemFromWorld(this);
            }
        }
    }
}
