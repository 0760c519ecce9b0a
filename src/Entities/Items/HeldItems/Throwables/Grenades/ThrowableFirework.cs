/*
 * Implements a throwable firework whose lit fuse counts up on each update and sets it off after
 * 3000 ms. Both Update overloads run HandleTiming and then HandleFuse. The timing step advances
 * the fuse and fires the EXPLODE action only when this game is not a client of a remote server; a
 * remote client waits for the server to send that action through DoItemAction. Explode acts
 * differently for an item lying in the world and for one held in a player's hand. Thrown moves the
 * lit fuse from the held stack to the thrown copy, and the fuse state is sent with the network
 * data.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;
using System.IO;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades
{
    class ThrowableFirework : Throwable
    {
        /// <summary>
        /// Fuse state is public so that Thrown can read it from the held stack instance.
        /// </summary>
        public bool _fuseStarted;
        protected bool _exploded;
        public double _curFuseTime;
        /// <summary>
        /// Fuse length in milliseconds; _curFuseTime counts up to it.
        /// </summary>
        private double _fuseTime = 3000;
        /// <summary>
        /// Offset from Pos of the fuse in the world, rotated about the item's centre in HandleFuse.
        /// </summary>
        protected Vector2 _fuseOffset = new Vector2(8, 2);
        protected Vector2 _heldFuseOffset = new Vector2(8, 2);

        /// <summary>
        /// These particle IDs are taken once per instance and reused on every frame, so each
        /// persistent effect is always addressed by the same ID.
        /// </summary>
        private int _pIDLitFuse;
        private float _lightingTimeRemainingMS;
        private int _pIDDigger;

        public ThrowableFirework(String itemSpriteName) : base(itemSpriteName)
        {
            ProjectileCollisions = true;
            _hitsMobs = false;
            _pIDLitFuse = ParticleHandler.GetNextParticleID();
            CanBeLitWithReload = true;
            _pIDDigger = ParticleHandler.GetNextParticleID();
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            HandleTiming(gameTime);
            HandleFuse(gameTime);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);
            HandleTiming(gameTime);
            HandleFuse(gameTime);

            // While the lighting countdown is positive, a red laser is aimed at the front hand and
            // digger particles are emitted. This method and HandleTiming both subtract the elapsed
            // time, so while the item is held the countdown falls by twice the frame time.
            if (_lightingTimeRemainingMS > 0)
            {
                _lightingTimeRemainingMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                Vector2 handPos = GetGlobalBonePosition(playerEntity, "man_hand_front", Vector2.Zero);
                playerEntity._laserGlobalTargets.Add(new LaserTarget(LaserType.RED, handPos));
                ParticleHandler.TriggerManagedPersistent(_pIDDigger, "ParticleEffects/meg_digger_emission", playerEntity._laserGlobalCenter, ParticleDepth.OVER_LIGHTING);
            }
        }

        public override void LightWithReload()
        {
            AudioHandler.PlayPositionalSoundFX("dig_laser_short", _curPlayerEntity.CurGlobalCenter);
            _fuseStarted = true;
            // Starts the 800 ms lighting effect that the player Update overload shows.
            _lightingTimeRemainingMS = 800;
        }

        public override bool CanIgnite()
        {
            // A firework that is lit or has exploded cannot be lit again.
            if (_fuseStarted == true || _exploded == true)
            {
                return false;
            }

            return true;
        }

        public override void DoItemAction(ItemAction itemAction, bool fromServer, Vector2 additionalVector, int additionalInt, PlayerEntity fromPlayer = null)
        {
            // State changes happen only offline, on the host, or when the action comes from the
            // server. The base call still runs in every case.
            if (NetworkUtils.IsConnectedToRemoteServer == false || fromServer == true)
            {
                switch (itemAction)
                {
                    case ItemAction.LIGHT:
                        _fuseStarted = true;
                        break;
                    case ItemAction.EXPLODE:
                        Explode();
                        break;
                }
            }
            base.DoItemAction(itemAction, fromServer, additionalVector, additionalInt);
        }

        protected void HandleTiming(GameTime gameTime)
        {
            if (_lightingTimeRemainingMS > 0)
            {
                _lightingTimeRemainingMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }

            if (_fuseStarted == true && _exploded == false)
            {
                _curFuseTime += gameTime.ElapsedGameTime.TotalMilliseconds;
                // The explosion is raised with fromServer false, and DoItemAction accepts that
                // here because this is not a remote client.
                if (NetworkUtils.IsConnectedToRemoteServer == false && _curFuseTime >= _fuseTime)
                {
                    DoItemAction(ItemAction.EXPLODE, false, Vector2.Zero, 0);
                }
            }
        }

        protected void HandleFuse(GameTime gameTime)
        {
            if (IsInWorld == true)
            {
                if (_fuseStarted == true && _exploded == false)
                {
                    // Rotates the fuse offset about the item's centre so the spark follows the
                    // thrown item's spin.
                    Vector2 fusePos = GeomUtils.rotatePoint(Pos + _fuseOffset, Pos + new Vector2(Width / 2, Height / 2), _rotation);
                    ParticleHandler.TriggerManagedPersistent(_pIDLitFuse, "ParticleEffects/lit_fuse", fusePos, ParticleDepth.OVER_LIGHTING);
                }
            }
            else
            {
                if (_fuseStarted == true && _exploded == false)
                {
                    // When the item is not in the world, the spark is placed at the holder's front
                    // hand.
                    Vector2 fusePos = GetGlobalBonePosition(_curPlayerEntity, "man_hand_front", _heldFuseOffset);
                    ParticleHandler.TriggerManagedPersistent(_pIDLitFuse, "ParticleEffects/lit_fuse", fusePos, ParticleDepth.OVER_LIGHTING);
                }
            }
        }

        public override void Thrown(InventoryItem parentStack)
        {
            base.Thrown(parentStack);

            if (parentStack is ThrowableFirework throwFirework)
            {
                // The fuse values are read before the reset, because ResetThrowableFirework clears
                // them on the held stack. Without this order the thrown item would lose its lit
                // fuse.
                double thrownCurFuseTime = throwFirework._curFuseTime;
                bool wasFuseStarted = throwFirework._fuseStarted;
                throwFirework.ResetThrowableFirework();
                _fuseStarted = wasFuseStarted;
                _curFuseTime = thrownCurFuseTime;
            }
        }

        public override void ResetThrowableFirework()
        {
            base.ResetThrowableFirework();
            _fuseStarted = false;
            _exploded = false;
            _lightingTimeRemainingMS = 0;
            _curFuseTime = 0;
        }

        public virtual void Explode()
        {
            if (IsInWorld == true)
            {
                _exploded = true;
                IsDead = true;
                // Blast values grow with Amount and are capped: for Amount 4 the values are 8 and
                // 2.
                _map.BetterExplosion(CurGlobalCenter, Math.Min(4 + Amount, 8), Math.Min(1 + Amount / 4, 4), false, false, Owner);
                ParticleHandler.TriggerManagedOnce("ParticleEffects/firework_m80", CurGlobalCenter, ParticleDepth.OVER_LIGHTING);
                AudioHandler.PlayPositionalSoundFX("m80", CurGlobalCenter);
            }
            else
            {
                _exploded = true;
                Vector2 handPos = GetGlobalBonePosition(_curPlayerEntity, "man_hand_front", Vector2.Zero);
                // A firework that goes off in the hand always uses 2 as the second value.
                _curPlayerEntity.Map.BetterExplosion(handPos, Math.Min(4 + Amount, 8), Math.Min(2, 4), false, false, Owner);
                ParticleHandler.TriggerManagedOnce("ParticleEffects/firework_m80", handPos, ParticleDepth.OVER_LIGHTING);
                AudioHandler.PlayPositionalSoundFX("m80", handPos);

                // One unit of the stack is used up. If any units remain, they are reset to unlit,
                // so the next one needs lighting again.
                Amount -= 1;
                if (Amount <= 0)
                {
                    if (getContainer() != null)
                    {
                        getContainer().RemoveItem(this, true, -1, false);
                    }
                }
                else
                {
                    ResetThrowableFirework();
                }
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            // The fields are written after the base data, in the same order NetworkDeserialize
            // reads them.
            outmsg.Write(_fuseStarted);
            outmsg.Write(_curFuseTime);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            _fuseStarted = inmsg.ReadBoolean();
            _curFuseTime = inmsg.ReadDouble();
        }
    }
}
