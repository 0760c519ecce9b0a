/*
 * Implements a short-lived flying swarm mob that homes in on targets and stings whatever is near
 * it once a second, with no skeleton or sprite of its own. Update drives everything: it starts a
 * looping buzz sound on first use, counts down a 20-second lifetime, runs the angry AI that aims
 * and sizes a FLY_IN_DIRECTION action, and fires the sting timer. UpdateAI_Angry writes
 * _flyDirection and _flySpeed, and PerformActionHelper reads them when the fly action runs. A
 * sting damages the target locally and sends a STING message that PerformAdditionalAction replays
 * on peers, while a persistent particle effect is the swarm's only visual.
 */
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using Demina;

using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Network;
using SignsOfLife.Tiles;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Entities.Items;

using Steamworks;

namespace SignsOfLife.Entities {
    class BeeSwarm : RiggedMob
    {
        /// <summary>
        /// Reserved once in the constructor so that every frame's TriggerManagedPersistent call
        /// addresses the same persistent swarm effect.
        /// </summary>
        private int _pIDSwarm;

        /// <summary>
        /// Sting period in milliseconds, and also the value the sting countdown is reset to.
        /// </summary>
        private int _maxTimeTillStingMS = 1000;
        /// <summary>
        /// Radius for the sting target search. It is smaller than ViewRange (500), so the swarm can
        /// chase things it cannot yet sting.
        /// </summary>
        private float _range = 150;

        private Vector2 _flyDirection;
        private float _flySpeed;

        private int _maxLifeTimeMS = 20000;
        /// <summary>
        /// Starts at 0, so the first update with PooBrain false drives it negative and stings at
        /// once. After that it is reset to _maxTimeTillStingMS each time it runs out.
        /// </summary>
        private double _timeTillStingMS;
        /// <summary>
        /// Counts down from _maxLifeTimeMS, and reaching zero kills the swarm outright.
        /// </summary>
        private double _curLifeTimeMS;

        private SoundEffectInstance _swarmSFX;

        public BeeSwarm() : base("Bee Swarm", 32, 32, 0f)
        {
            _livingEntityType = LivingEntityType.BEE_SWARM;

            BloodColor = new Color(0.8f, 0.6f, 0.6f);

            MaxHealth = 30;

            AIState = AIState.ANGRY;
            MovementState = MovementState.FLYING;

            ViewRange = 500;

            _curLifeTimeMS = _maxLifeTimeMS;

            BoundingRadiusRough = 128;

            _pIDSwarm = ParticleHandler.GetNextParticleID();
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
        }

        /// <summary>
        /// Left empty, so hits reported through this override change nothing on the swarm.
        /// </summary>
        public override void Damaged(float damage, Vector2 collisionPoint, Bone bone)
        {
        }

        /// <summary>
        /// The swarm has no bones, so both point and name lookups return null.
        /// </summary>
        public override Bone GetBoneAtPoint(Vector2 globalPoint)
        {
            return null;
        }

        public override Bone GetBoneByName(string boneName)
        {
            return null;
        }

        public override void CleanUp()
        {
            base.CleanUp();

            CleanUpSFXInstance(_swarmSFX);
        }

        public override void Update(GameTime gameTime, Map map)
        {
            // Set before base.Update so the movement step in the base class already sees it for
            // this frame.
            _ignoreFriction = true;

            base.Update(gameTime, map);

            if (Dying || IsDead)
            {
                return;
            }

            // The buzz is loaded and started on the first live update rather than in the
            // constructor; later updates only move the sound along with the swarm.
            if (_swarmSFX == null)
            {
                LoadSoundEffect("bee_swarm", "Audio/CreatureSoundFX/bee_swarm");
                _swarmSFX = PlayLoopingSoundEffect("bee_swarm", 0.25f, 0f);
            }
            else
            {
                UpdateSFXPosition(_swarmSFX);
            }

            // Lifetime, AI and stinging run only when PooBrain is false, while the particle effect
            // at the end is triggered either way.
            if (!PooBrain)
            {
                _curLifeTimeMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_curLifeTimeMS <= 0)
                {
                    IsDead = true;

                    return;
                }

                UpdateWithAI(gameTime, map);

                // With 16 ms frames the countdown goes 1000, 984, and so on, crossing zero on
                // about the 63rd frame. It is reset before the target search, so a period with no
                // target still waits a full second before the next try.
                if (_timeTillStingMS >= 0)
                {
                    _timeTillStingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
                    if(_timeTillStingMS <= 0)
                    {
                        _timeTillStingMS = _maxTimeTillStingMS;

                        var target = _map.FindTarget(CurGlobalCenter, _range, true, true, true, true, this);

                        if(target != null)
                        {
                            // Payload for peers is an Int32 0 followed by the player's SteamID as
                            // a UInt64, or just an Int32 1 for a non-player target. The writer is
                            // disposed before ToArray, which a MemoryStream still allows after it
                            // is closed.
                            using(MemoryStream dataStream = new MemoryStream())
                            {
                                using(BinaryWriter dataWriter = new BinaryWriter(dataStream))
                                {
                                    var targetAsPlayerEntity = target as PlayerEntity;

                                    if(targetAsPlayerEntity != null)
                                    {
                                        dataWriter.Write(0);
                                        dataWriter.Write((ulong)targetAsPlayerEntity.SteamID);
                                    }
                                    else
                                    {
                                        dataWriter.Write(1);
                                    }
                                }

                                SteamNetworkServer.SendAdditionalLivingEntityDataToPeers(this, AdditionalLivingEntityAction.STING, dataStream.ToArray());
                            }

                            // Local damage and effect are applied after the message is sent; peers
                            // apply their own copy in PerformAdditionalAction.
                            target.DamagedByDirectDamage(this, 4, target.CurGlobalCenter, 1f, DamageType.PHYSICAL, null, null, 0);

                            ParticleHandler.PlaySpriterFX(_map, "sol.bee_sting", target);
                        }
                    }
                }
            }

            // Reached on every frame the swarm is not dying, including while PooBrain is set, so
            // the swarm stays visible.
            ParticleHandler.TriggerManagedPersistent(_pIDSwarm, "ParticleEffects/bee_swarm", CurGlobalCenter, ParticleDepth.UNDER_LIGHTING, 0f);
        }

        /// <summary>
        /// Replays a STING built by Update on another machine. Only type 0 resolves a target,
        /// through the SteamID; a type 1 sting or an unknown player leaves target null, and nothing
        /// happens.
        /// </summary>
        public override void PerformAdditionalAction(byte[] byteData, AdditionalLivingEntityAction action)
        {
            using(MemoryStream dataStream = new MemoryStream(byteData))
            {
                using(BinaryReader dataReader = new BinaryReader(dataStream))
                {
                    switch(action)
                    {
                        case AdditionalLivingEntityAction.STING:
                            int targetType = dataReader.ReadInt32();

                            LivingEntity target = null;

                            if(targetType == 0)
                            {
                                var player = NetworkUtils.GetPlayer(new CSteamID(dataReader.ReadUInt64()));

                                if(player != null)
                                {
                                    target = player;
                                }
                            }

                            if(target != null)
                            {
                                target.DealDamage(4, 0, 0, this, DamageType.PHYSICAL, target.CurGlobalCenter, null, null);

                                ParticleHandler.PlaySpriterFX(_map, "sol.bee_sting", target);
                            }
                        
                            break;
                    }
                }
            }
        }

        private void UpdateWithAI(GameTime gameTime, Map map)
        {
            // While disrupted, the AI issues no new flight action.
            if(DisruptTime > 0)
            {
                return;
            }

            switch (AIState)
            {
                case AIState.ANGRY:
                    UpdateAI_Angry();
                    break;
            }
        }

        public void UpdateAI_Angry()
        {
            // Throttled, so retargeting and steering happen at most once per
            // MIN_TIME_SINCE_SETORCLEAR_AISTATE.
            if(_timeSinceSetOrClearAIState < MIN_TIME_SINCE_SETORCLEAR_AISTATE)
            {
                return;
            }

            _timeSinceSetOrClearAIState = 0;

            Target = FindTarget(ViewRange, true, true);

            if (Target == null)
            {
                return;
            }

            Vector2 flyDir = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(CurGlobalCenter, Target.CurGlobalCenter));

            _flyDirection = flyDir;
            _flySpeed = 10;

            // Speed and both PerformAction arguments scale with distance divided by 500, clamped
            // to 0.25..1. At 200 units mult is 0.4, giving speed 4 and 400 for both arguments. At
            // 50 units it clamps to 0.25 (speed 2.5, 250), and at 800 it caps at 1 (speed 10,
            // 1000).
            float mult = GeomUtils.distance(CurGlobalCenter, Target.CurGlobalCenter) / 500;
            if (mult > 1)
            {
                mult = 1;
            }
            if (mult < 0.25f)
            {
                mult = 0.25f;
            }

            _flySpeed *= mult;

            PerformAction(LivingEntityAction.FLY_IN_DIRECTION, (int)(1000 * mult), (int)(1000 * mult));
        }

        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            switch (livingEntityAction)
            {
                case LivingEntityAction.FLY_IN_DIRECTION:
                    // Uses the direction and speed last stored by UpdateAI_Angry.
                    Velocity = _flyDirection * _flySpeed;

                    break;

                case LivingEntityAction.DIE:
                    // Death is immediate and plays no animation, the same as in StartDeath.
                    IsDead = true;
                    break;

                default:
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }

        /// <summary>
        /// Empty because the swarm is drawn only by its particle effect in Update.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {

        }

        protected override void StartDeath()
        {
            IsDead = true;
        }
    }
}
