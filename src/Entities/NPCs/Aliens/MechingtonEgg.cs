/*
 * A rigged mob that opens from an egg and plays a song through its own Boombox. When the "deploy"
 * animation completes, it plays a tape sound and waits 1000 ms. It then starts the song and marks
 * itself as playing, which cycles a two-frame overlay drawn at the "me_surprise" bone. While its
 * Boombox is the active one and the cue stops playing, it performs DIE, which explodes it and
 * marks both itself and the Boombox dead. The Boombox is moved to the egg's centre every frame so
 * the music follows the egg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Media;
using SignsOfLife.Particles;
using SignsOfLife.Entities.Items.Consumables;
using SignsOfLife.Audio;
using SignsOfLife.Network;
using Demina;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.NPCs.Aliens
{
    class MechingtonEgg : RiggedMob
    {
        private Texture2D _texture;
        private static string _dictionaryPath = "Animations/Mobs/MechingtonEgg/mechingtonEggDict";
        /// <summary>
        /// Created in the constructor and flagged as in the world; AudioHandler plays the song
        /// through it, and DIE marks it dead and out of the world.
        /// </summary>
        public Boombox MyBoombox;

        /// <summary>
        /// Milliseconds left before the song starts; 0 means no countdown is pending.
        /// </summary>
        private double _playDelay;

        private List<TextureBounds> _animFrames = new List<TextureBounds>();
        private int _animFrameIndex;
        
        /// <summary>
        /// Each overlay frame lasts 75 ms before the next one is shown.
        /// </summary>
        private int _maxFrameTimeMS = 75;
        private double _frameTimeRemainingMS;

        /// <summary>
        /// Set once the song starts; DrawInWorld draws the overlay only while it is true.
        /// </summary>
        private bool _playing;

        public MechingtonEgg() :
            base("Boombox Egg", 44, 91, 0f)
        {
            _livingEntityType = LivingEntityType.MECHINGTON_EGG;
            LoadAnimations();
            this._animationOffsetX = 22;
            this._animationOffsetY = 70;
            this.StartAnimation("deploy");
            BoundingRadiusRough = 200;

            _important = true;

            HostileToPlayer = true;
            ViewRange = 800f;
            Health = 100;
            MaxHealth = 100;
            DamageReductionFlat = 15f;
            _meleeDamage = 50;
            this.DynamicEntityType = DynamicEntityType.ROBOT_CHICKEN;
            HasFallDamage = false;

            TextureDictionary texDict = ContentHandler.getTextureDictionary(_dictionaryPath);
            _texture = texDict.Texture;

            // Exactly two overlay frames; Update wraps _animFrameIndex back to 0 after the last
            // one.
            _animFrames.Add(ContentHandler.getTextureBounds("me_boombox_activeFrame0", _dictionaryPath));
            _animFrames.Add(ContentHandler.getTextureBounds("me_boombox_activeFrame1", _dictionaryPath));

            MyBoombox = new Boombox();
            MyBoombox.IsInWorld = true;

            SetBestiaryScale(1f);
            SetBestiaryOffset(0, -20);
        }

        public override void AddedToMap(Map map, bool activateChunk)
        {
            base.AddedToMap(map, activateChunk);

        }

        /// <summary>
        /// Positive damage to the "mb_throat" bone requests DIE_VARIANT. This class has no case for
        /// that action, so it goes to the base PerformActionHelper.
        /// </summary>
        protected override void DamagedBone(DynamicEntity entityDamager, float damageDealt, Vector2 collisionPoint, Bone bone, string boneName, DamageType damageType)
        {
            if (damageDealt <= 0)
            {
                return;
            }

            if (bone != null)
            {
                if (bone.Name == "mb_throat")
                {
                    PerformAction(LivingEntityAction.DIE_VARIANT, 1000, 1000);
                }
            }
        }

        /// <summary>
        /// Touch damage from XENOID entities is ignored; all other touch damage goes to the base
        /// handling.
        /// </summary>
        public override void DamagedByTouch(DynamicEntity entityDamager, float damage, Vector2 collisionPoint, float criticalMultiplier, DamageType damageType, Bone bone, string boneName)
        {
            if (entityDamager.DynamicEntityType == DynamicEntityType.XENOID)
            {
                return;
            }

            base.DamagedByTouch(entityDamager, damage, collisionPoint, criticalMultiplier, damageType, bone, boneName);
        }

        protected virtual void LoadAnimations()
        {
            AddAnimation("deploy", ContentHandler.GetAnimation("Animations/Mobs/MechingtonEgg/mechington_egg_open"));
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (_animationPlayer.CurrentAnimation != "die")
            {
                base.KeyframeTriggerEvent(sender, e);
            }

            // The end of the opening animation starts the one-second wait before the song begins.
            if (e.TriggerString == "animationComplete" && _animationPlayer.CurrentAnimation == "deploy")
            {
                AudioHandler.PlayPositionalSoundFX("tapePlay", CurGlobalCenter, 0f);
                _playDelay = 1000;
            }
        }

        protected override void StartDeath()
        {
            base.StartDeath();
            if (_curLivingEntityAction != LivingEntityAction.DIE_VARIANT)
            {
                PerformAction(LivingEntityAction.DIE, 0, 0);
            }
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            // Counts down only while a wait is pending; the first frame that reaches zero or below
            // starts the song once.
            if (_playDelay > 0)
            {
                _playDelay -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_playDelay <= 0)
                {
                    _playing = true;
                    AudioHandler.PlaySongOnBoombox(MyBoombox, "HopeIsNotLost-SynthKid");
                }
            }
            MyBoombox.Pos = CurGlobalCenter;
            this.MyBoombox.GetGlobalCenter();

            // Works only while AudioHandler's active Boombox is this egg's, so another Boombox
            // taking over stops the frame cycling and the death check for this egg.
            if (AudioHandler._curActiveBoombox == MyBoombox && AudioHandler._curActiveBoombox != null)
            {
                if (!AudioHandler._curActiveBoomboxCue.IsPlaying)
                {
                    // The song's cue having stopped is what triggers the explosion.
                    PerformAction(LivingEntityAction.DIE, 1000, 1000);
                    return;
                }

                _frameTimeRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (_frameTimeRemainingMS <= 0)
                {
                    // Adds rather than resets, so leftover time carries over: -5 ms remaining
                    // becomes 70 ms.
                    _frameTimeRemainingMS += _maxFrameTimeMS;
                    _animFrameIndex++;
                    if (_animFrameIndex >= _animFrames.Count)
                    {
                        _animFrameIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// After the base draw, and only while playing, draws the current overlay frame centred on
        /// its origin at the "me_surprise" bone's world position, in its own deferred Begin/End
        /// pass.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);
            if (_playing)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred);

                TextureBounds animBounds = _animFrames[_animFrameIndex];
                var pos = GetGlobalBonePosition("me_surprise", Vector2.Zero);

                spriteBatch.Draw(_texture, pos, animBounds.Location, Color.White,
                    0f, animBounds.Origin, Vector2.One, SpriteEffects.None, 0f);

                spriteBatch.End();
            }
            
        }

        /// <summary>
        /// DIE plays the explosion sound and particles, marks the Boombox and the egg dead and
        /// triggers a map explosion at the centre, without calling the base handler. DEPLOY blends
        /// into "deploy" and then calls the base; every other action goes straight to the base.
        /// </summary>
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            this.actionRemainingDelay = 0;
            switch (livingEntityAction)
            {
                case LivingEntityAction.DIE:

                    AudioHandler.PlayPositionalSoundFX("brood_egg_explode", CurGlobalCenter);
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/bm_mk2_brood_egg_explosion", CurGlobalCenter, ParticleDepth.OVER_LIGHTING, 0f, null, null, null);

                    this.MyBoombox.IsInWorld = false;
                    this.MyBoombox.IsDead = true;
                    IsDead = true;
                    _map.BetterExplosion(CurGlobalCenter, 6, 3, false, null);
                    break;
                case LivingEntityAction.DEPLOY:
                    _animationPlayer.TransitionToAnimation("deploy", 0.25f);
                    isMoving = false;
                    base.PerformActionHelper(livingEntityAction);
                    break;
                default:
                    base.PerformActionHelper(livingEntityAction);
                    break;

            }
        }

        /// <summary>
        /// "monstralorp_head" and "monstralorp_beak" hits are crit level 2; every other bone, or no
        /// bone, is level 1.
        /// </summary>
        protected override int GetBoneCritLevel(Bone bone, string boneName)
        {
            if (bone != null)
            {
                if (bone.Name == "monstralorp_head")
                {
                    return 2;
                }
                if (bone.Name == "monstralorp_beak")
                {
                    return 2;
                }
            }
            return 1;
        }

        /// <summary>
        /// Crit level 0 gives a 0 multiplier, 1 gives 1, 2 gives 2, and any other level gives 1.
        /// </summary>
        protected override float GetCritMultiplier(int critLevel)
        {
            switch (critLevel)
            {
                case 0:
                    return 0f;
                case 1:
                    return 1f;
                case 2:
                    return 2f;
                default:
                    return 1f;
            }
        }

        /// <summary>
        /// Records the attacker as Target without calling the base handler.
        /// </summary>
        public override void DamagedByEntity(DynamicEntity entityDamager)
        {
            Target = entityDamager;
        }
    }
}
