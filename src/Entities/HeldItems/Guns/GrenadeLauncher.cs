/*
 * Fires launcher grenades as top-layer projectiles, with an orange muzzle flash, from a held
 * weapon whose state is the current clip of a three-clip animation player. AllowAttack admits a
 * shot only while the gun rests outside the fire and reload clips with no crossfade or delay
 * pending. PlayFireAnimation cuts straight to the fire clip, and keyframe triggers move fire on to
 * hold or reload, reload to hold, and time the reload sound. Update has no reload-key handling.
 * Instead it refills an empty clip through ReloadEnd whenever the gun rests in hold with ammo
 * left, then starts the post-reload delay.
 */
using Demina;
using log4net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Entities.HeldItems.Guns;
using SignsOfLife.Utils;
namespace SignsOfLife.Entities.HeldItems.Guns
{
    class GrenadeLauncher : Gun
    {
        protected string _gunBoneName = "grenade_launcher";
        protected string _gunTextureName = "grenade_launcher";
        protected BoneTransformation _gunTransformation;
        /// <summary>
        /// Bounds of the texture named by _gunTextureName, looked up once in the constructor.
        /// </summary>
        protected TextureBounds _gunTextureBounds;
        /// <summary>
        /// Remaining post-reload delay in milliseconds. It is refilled to _delayAfterReload (100)
        /// after each reload and is only counted down while it is positive.
        /// </summary>
        private int _curDelayAfterReload;
        private int _delayAfterReload = 100;

        private static string _name = "Grenade Launcher";
        private static string _gunItemTextureName = "launcher_grenade";

        public GrenadeLauncher()
            : base(_name, _gunItemTextureName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/HeavyWeapons/GrenadeLauncher/grenadeLauncherDict");
            _gunTexture = _gunDictionary.Texture;

            FireDelay = 100;
            ReloadSpeed = 00;
            _gunTextureBounds = _gunDictionary.TextureCollection[_gunTextureName];

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_LAUNCHER_GRENADE);

            SetAmmo(InventoryItemType.AMMO_LAUNCHER_GRENADE);

            BulletSpawnOffset = new Vector2(55, 3);
            NewInventoryItemType = InventoryItemType.GRENADE_LAUNCHER;
            _hidesBackArm = true;

            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/GrenadeLauncher/grenade_launcher_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/GrenadeLauncher/grenade_launcher_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/GrenadeLauncher/grenade_launcher_reload"));
            _holdAnimationPlayer.StartAnimation("hold", false);

            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        /// <summary>
        /// Handles keyframe triggers from the clips: "animationComplete" advances from fire or
        /// reload, "recoilStart" sets the recoil pose, and "sfxTrigger" plays the reload sound. Any
        /// other string is ignored.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if(e.TriggerString == "animationComplete") {

                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    if (AmmoInClip <= 0)
                    {
                        Reload();
                        // When the local player has no spare ammo, Reload does not start the
                        // reload clip, so this branch moves the gun to hold to keep it from
                        // staying in "fire".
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
                else if (_holdAnimationPlayer.CurrentAnimation == "reload") { 
                    // Completing the reload clip is what refills the clip through ReloadEnd. The
                    // 100 ms delay set afterwards then blocks AllowAttack.
                    ReloadEnd();
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    _curDelayAfterReload = _delayAfterReload;
                }
            }
            else if(e.TriggerString == "recoilStart") {
                RecoilPosture = true;
            }
            else if (e.TriggerString == "sfxTrigger") {
                // Plays the reload sound without a position, at the moment marked in the reload
                // clip rather than when Reload is called.
                AudioHandler.PlaySoundFX("gun_reload_generic"); 
            }
        }

        /// <summary>
        /// Calls the base reload, then crossfades to the reload clip over 0.1. For the local player
        /// this happens only when the inventory has grenades left; for other players no inventory
        /// is checked and the clip always plays.
        /// </summary>
        public override void Reload() {
            base.Reload();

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

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // Refills a gun left resting in hold with an empty clip, for example after the local
            // player emptied it with no spare ammo and later picked some up. ReloadEnd is called
            // directly, so no reload clip plays, but the post-reload delay still applies.
            if (_holdAnimationPlayer.CurrentAnimation == "hold" && !_holdAnimationPlayer.Transitioning)
            {
                int remaining = GetAmmoRemaining(_curAmmoType);
                if (AmmoInClip == 0 && remaining > 0)
                {
                    _curDelayAfterReload = _delayAfterReload;
                    ReloadEnd();
                }
            }

            // The countdown stops once it reaches zero or below. With 16 ms frames the 100 ms
            // delay reads 4 after six frames and -12 after the seventh, where it stays.
            if (_curDelayAfterReload > 0) { _curDelayAfterReload -= gameTime.ElapsedGameTime.Milliseconds; }
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            // The bone index is looked up by name on each call, and the pose's transform at that
            // index is cached.
            int boneIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTransformation = holdAnimationPlayer.BoneTransformations[boneIndex];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // The animation player draws the full rig, gun included, untinted and with no offset.
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void StartHoldAnimation()
        {
            _holdAnimationPlayer.StartAnimation("hold", false);
        }

        public override void PlayFireAnimation(PlayerEntity playerEntity)
        {
            // Starts the fire clip directly instead of crossfading, so the shot's clip begins
            // without the 0.1 blend used for the hold and reload changes.
            _holdAnimationPlayer.StartAnimation("fire", true);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("grenade-launcher", playerEntity.CurGlobalCenter, 0);
            // The spread offset is uniform in [-Spread, Spread), because NextDouble returns values
            // in [0, 1).
            bulletRotation = bulletRotation + (float)((MathUtils.random.NextDouble() * (Spread * 2)) - Spread);

            // projectile speed
            Vector2 projectileSpeedVector = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(bulletRotation) - 90) * 16;

            // Velocity comes from the aim shifted by -90 degrees and scaled by 16, so a rotation
            // of π/2 radians (90 degrees) gives angleDegToVector(0) * 16. The grenade is
            // registered through EntityHandler with no local-player check.
            LauncherGrenade rocket = new LauncherGrenade(bulletSpawnLocation.X, bulletSpawnLocation.Y, projectileSpeedVector, playerEntity);
            EntityHandler.AddTopProjectile(map, rocket);

            // muzzle flash
            float muzzleFlashRotation = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            // Flipped wielders turn the flash by 270 degrees instead of 90. A hold rotation of 0
            // gives 90 degrees unflipped and 270 flipped, and the result is then converted back to
            // radians.
            if (playerEntity.IsFlipped)
            {
                muzzleFlashRotation = muzzleFlashRotation + 270;
            }
            else
            {
                muzzleFlashRotation = muzzleFlashRotation + 90;
            }
            muzzleFlashRotation = (float)GeomUtils.DegreeToRadian(muzzleFlashRotation);

            // The upper bound of Next is exclusive, so 3 or 4 flash particles are made.
            int numParticles = MathUtils.random.Next(3, 5);
            for (int i = 0; i < numParticles; i++)
            {
                float particleChaos = 35;
                // Each particle gets its own jitter in [-17.5, 17.5) degrees from the 35-degree
                // chaos range, centred on the flash direction.
                float rotationModifier = (float)GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * particleChaos) - (particleChaos / 2.0f));

                MuzzleFlashParticle particle = new MuzzleFlashParticle(bulletSpawnLocation,
                    muzzleFlashRotation + rotationModifier,
                    new Vector2(1, 1),
                    120);

                // The dynamic light is requested once per particle, each time at the same spawn
                // point with radius 5.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);

                particle.Color = Color.Orange;
                // Particles are handed to the map's above-lighting list, and this method keeps no
                // reference to them.
                map.AboveLightingManualParticles.Add(particle);
            }
        }

        /// <summary>
        /// Blocks shots during the post-reload delay, any crossfade, and the fire or reload clip.
        /// From rest, an empty clip starts a reload and refuses the shot.
        /// </summary>
        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            if (_curDelayAfterReload > 0 || _holdAnimationPlayer.Transitioning || _holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
            {
                return false;
            }
            else
            {
                if (AmmoInClip <= 0)
                {
                    Reload();

                    return false;
                }

                return true;
            }
        }
    }
}
