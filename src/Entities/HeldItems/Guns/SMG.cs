/*
 * Base for submachine guns: draws a gun sprite at a named bone of the hold animation and drives
 * firing and reloading from animation events. A "fire" animation ending either starts a reload
 * when the clip is empty or returns to "hold"; a "reload" ending completes the reload and starts a
 * 200 ms post-reload delay. Update counts that delay down by elapsed milliseconds and starts a
 * reload while the local player holds the reload input with a partly empty clip. AllowAttack gates
 * every shot on reload state, ammo, fire timing and that delay.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class SMG : Gun
    {
        /// <summary>
        /// Filled by CalculateHeldItemPositions each time positions are computed and read by
        /// DrawHeldItem, so drawing uses the latest bone pose.
        /// </summary>
        protected BoneTransformation _gunTranformation;
        protected TextureBounds _gunTextureBounds;

        protected string _gunBoneName = "pistol";

        /// <summary>
        /// Milliseconds of lockout after a reload finishes; the countdown field is decremented
        /// every update and may go below zero.
        /// </summary>
        int _delayAfterReload = 200;
        int _curDelayAfterReload = 0;

        public SMG(string name, string pistolItemTextureName, string pistolAnimationTextureName) : base(name, pistolItemTextureName)
        {            
            _gunDictionary = ContentHandler.getTextureDictionary("Animations/SMGs/smgDict");
            _gunTexture = _gunDictionary.Texture;
            // Without a name the bounds stay unassigned, so subclasses passing null draw through
            // an override such as P90's.
            if (pistolAnimationTextureName != null)
            {
                _gunTextureBounds = _gunDictionary.TextureCollection[pistolAnimationTextureName];
            }
            _hidesBackArm = true;
        }

        public override void PlayFireAnimation(PlayerEntity playerEntity)
        {
            _holdAnimationPlayer.TransitionToAnimation("fire", 0.025f);
        }

        protected override void LoadAnimations()
        {
            
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    // An empty clip after the last shot's animation goes straight into a reload
                    // instead of back to "hold".
                    if (AmmoInClip <= 0)
                    {
                        Reload();
                    }
                    else
                    {
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    }
                } else if (_holdAnimationPlayer.CurrentAnimation == "reload")
                {
                    ReloadEnd();
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    // Starts the post-reload lockout checked in AllowAttack.
                    _curDelayAfterReload = _delayAfterReload;
                }
            } else if (e.TriggerString == "sfxTrigger")
            {
                AudioHandler.PlaySoundFX("gun_reload_generic");
            }
        }

        /// <summary>
        /// For the local player the reload animation only plays when reserve ammo exists, so an
        /// empty reserve leaves the gun in its current animation; other holders always play it.
        /// </summary>
        public override void Reload()
        {
            base.Reload();
            if (_curPlayerEntity == SpaceGame._playerEntity)
            {
                if (GetAmmoRemaining(CurAmmoType) > 0)
                {
                    _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
                }
            } else
            {
                _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
            }
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            // The bone is found by the name set in the constructor or by a subclass, for example
            // "p90_base" for the P90.
            int gunBoneIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[gunBoneIndex];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(_gunTexture,
                new Vector2(_gunTranformation.Position.X, _gunTranformation.Position.Y),
                _gunTextureBounds.Location,
                Color.White, _gunTranformation.Rotation, _gunTextureBounds.Origin,
                new Vector2(1, 1), SpriteEffects.None, 0);

        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // Only while the clip is not full, so holding reload on a full clip does nothing.
            if (_curPlayerEntity == SpaceGame._playerEntity && playerEntity.HoldingReload && AmmoInClip < ClipSize)
            {
                // Checking both current and transition animation keeps the held input from
                // restarting a reload every frame.
                if (_holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload")
                {
                    Reload();
                }
            }
            // Elapsed milliseconds of this frame, for example 16 at 60 frames per second, so the
            // 200 ms delay clears after about 13 frames.
            _curDelayAfterReload-= (gameTime.ElapsedGameTime.Milliseconds);
            
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {

        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // No shot during a reload or a blend into one.
            if (_holdAnimationPlayer.CurrentAnimation == "reload" || _holdAnimationPlayer.TransitionAnimation == "reload")
                return false;

            // An empty clip never fires: it reloads when reserve ammo remains, otherwise reports
            // being out of ammo.
            if (AmmoInClip <= 0)
            {
                if (GetAmmoRemaining(CurAmmoType) > 0)
                {
                    Reload();
                }
                else
                {
                    OutOfAmmo();
                }
                return false;
            }

            // Once the fire timer reaches the delay the shot is allowed and the timer reset,
            // before the post-reload and animation checks below.
            if (_curFireTime >= _fireDelay)
            {
                _curFireTime = 0;
                return true;
            }

            // Before the fire delay has passed, a shot is still allowed only when idle: no
            // post-reload lockout, no blend and no fire animation playing.
            if (_curDelayAfterReload > 0 || _holdAnimationPlayer.Transitioning || _holdAnimationPlayer.CurrentAnimation == "fire")
                return false;

            return true;
        }
    }
}
