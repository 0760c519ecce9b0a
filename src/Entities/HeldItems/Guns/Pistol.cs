/*
 * Provides shared handgun behaviour. It loads a gun sprite from a texture dictionary and draws it
 * at a named bone of the hold animation. It also drives the hold, fire and reload animation cycle.
 * KeyframeTriggerEvent acts when the fire and reload animations complete: it returns the gun to
 * hold, starts a reload on an empty clip, and arms a post-reload lock-out. Update counts that
 * lock-out down and AllowAttack enforces it. Update and AllowAttack check the current animation
 * before calling Reload so a reload in progress is not restarted. Fire does nothing here;
 * subclasses spawn projectiles.
 */
using SignsOfLife.Utils;
using SignsOfLife.Maps;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Demina;

using SignsOfLife.Particles;
using SignsOfLife.Audio;

namespace SignsOfLife.Entities.HeldItems.Guns
{   
    class Pistol : Gun
    {
        /// <summary>
        /// Selects which bone of the hold animation the gun sprite follows; subclasses overwrite it
        /// in their constructors.
        /// </summary>
        protected string _gunBoneName = "pistol";
        /// <summary>
        /// Refreshed by CalculateHeldItemPositions and read by DrawHeldItem, so it holds the bone
        /// pose from the latest calculation.
        /// </summary>
        protected BoneTransformation _gunTranformation;
        /// <summary>
        /// Assigned only when a constructor receives a non-null animation texture name.
        /// </summary>
        protected TextureBounds _gunTextureBounds;

        /// <summary>
        /// Milliseconds, since Update subtracts ElapsedGameTime.Milliseconds from the counter.
        /// </summary>
        private int _delayAfterReload = 200;
        /// <summary>
        /// Set to _delayAfterReload when a reload animation completes and lowered every Update.
        /// Only a positive value blocks AllowAttack: 200 minus three 16 ms frames leaves 152, still
        /// blocking, and the counter keeps falling past zero.
        /// </summary>
        private int _curDelayAfterReload;

        /// <summary>
        /// Loads the sprite dictionary from dictPath; the three-argument constructor does the same
        /// with a fixed pistolDict path.
        /// </summary>
        public Pistol(string name, string pistolItemTextureName, string pistolAnimationTextureName, string dictPath)
            : base(name, pistolItemTextureName)
        {
            this._gunDictionary = ContentHandler.getTextureDictionary(dictPath);
            _gunTexture = _gunDictionary.Texture;
            if (pistolAnimationTextureName != null)
            {
                _gunTextureBounds = _gunDictionary.TextureCollection[pistolAnimationTextureName];
            }
            _hidesBackArm = true;
        }

        public Pistol(string name, string pistolItemTextureName, string pistolAnimationTextureName)
            : base(name, pistolItemTextureName)
        {
            this._gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/Pistol/pistolDict");
            _gunTexture = this._gunDictionary.Texture;
            if (pistolAnimationTextureName != null)
            {
                _gunTextureBounds = this._gunDictionary.TextureCollection[pistolAnimationTextureName];
            }
            _hidesBackArm = true;
        }

        protected override void LoadAnimations()
        {
            // Defaults for guns that don't override this; overrides that skip base lose pistolWhip
            // and pistolCharge.
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolFire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolHold"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolReload"));

            AddAnimation("pistolWhip", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolWhip"));
            AddAnimation("pistolCharge", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolCharge"));
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete")
            {
                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    // An empty clip starts Reload. When the holder is SpaceGame._playerEntity with
                    // no reserve ammo, Reload shows no reload animation, so the gun is moved to
                    // hold; otherwise it would stay on fire, which AllowAttack refuses.
                    if (AmmoInClip <= 0)
                    {
                        Reload();
                        if (_curPlayerEntity == SpaceGame._playerEntity && GetAmmoRemaining(CurAmmoType) <= 0)
                        {
                            _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                        }
                    }
                    else
                    {
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    }
                }
                else if (_holdAnimationPlayer.CurrentAnimation == "reload")
                {
                    // ReloadEnd runs before returning to hold, and the lock-out is armed here so
                    // the next shot waits _delayAfterReload after the reload animation ends.
                    ReloadEnd();
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    _curDelayAfterReload = _delayAfterReload;
                }
            }
            else if (e.TriggerString == "sfxTrigger")
            {
                // Plays without position, unlike the subclasses' fire sounds.
                AudioHandler.PlaySoundFX("gun_reload_generic");
            }
        }

        public override void Reload()
        {
            // The base reload runs for every holder; only the animation switch depends on who
            // holds the gun.
            base.Reload();

            // For SpaceGame._playerEntity the reload animation plays only with reserve ammo; any
            // other holder always plays it.
            if (_curPlayerEntity == SpaceGame._playerEntity)
            {
                if (GetAmmoRemaining(CurAmmoType) > 0)
                {
                    _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
                }
            }
            else
            {
                _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
            }
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            // Looks the bone up by name on each call and copies its pose for DrawHeldItem.
            int pistolTransIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[pistolTransIndex];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Draws at the bone's position and rotation, pivoting on the bounds' origin at scale
            // 1, so it depends on _gunTextureBounds having been set.
            spriteBatch.Draw(
                _gunTexture,
                new Vector2(_gunTranformation.Position.X, _gunTranformation.Position.Y),
                _gunTextureBounds.Location,
                Color.White,
                _gunTranformation.Rotation,
                _gunTextureBounds.Origin,
                new Vector2(1, 1),
                SpriteEffects.None,
                0);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // Holding reload tops up a partial clip; the animation checks keep Reload from
            // restarting every frame while the input is held, and a full clip never triggers it.
            if (playerEntity.HoldingReload)
            {
                if (AmmoInClip < ClipSize)
                {
                    if (_holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload")
                    {
                        Reload();
                    }
                }
            }

            // Counts down every frame, whether or not a reload just happened.
            _curDelayAfterReload -= gameTime.ElapsedGameTime.Milliseconds;
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // Do nothing
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // The reload lock-out is checked first, then any animation in progress, then the clip;
            // since the clip check comes last, an empty clip during a reload does not call Reload
            // again.
            if (_curDelayAfterReload > 0)
            {
                return false;
            }

            if (this._holdAnimationPlayer.Transitioning || this._holdAnimationPlayer.CurrentAnimation == "fire" || this._holdAnimationPlayer.CurrentAnimation == "reload")
            {
                return false;
            }

            // AllowAttack has side effects on an empty clip: it starts a reload when reserve ammo
            // exists, otherwise calls OutOfAmmo, and refuses the attack either way.
            if (this.AmmoInClip <= 0)
            {
                if (this.GetAmmoRemaining(this.CurAmmoType) > 0)
                {
                    this.Reload();
                }
                else
                {
                    this.OutOfAmmo();
                }
                return false;
            }

            return true; // Any additional gun-specific checks can be done in inherited classes
        }
    }
}
