/*
 * Fires rockets as top-layer projectiles from a held weapon animated by a three-clip player, with
 * orange muzzle particles and a dynamic light at the barrel. The current clip tracks firing,
 * reloading or holding. AllowAttack refuses shots during the fire or reload clip, during any
 * crossfade, and for 200 ms after a reload. Keyframe triggers advance fire to hold or reload and
 * reload to hold, and the reload key in Update reloads a partly spent clip. Reload plays no reload
 * clip for the local player when the inventory has no rockets left, but always plays it for other
 * players.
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
    class RocketLauncher : Gun
    {
        protected string _gunBoneName = "rocket_launcher";
        protected string _gunTextureName = "rocket_launcher_base";
        protected BoneTransformation _gunTransformation;
        protected TextureBounds _gunTextureBounds;
        /// <summary>
        /// Remaining post-reload delay in milliseconds, set from _delayAfterReload (200) when the
        /// reload clip completes.
        /// </summary>
        private int _curDelayAfterReload;
        private int _delayAfterReload = 200;

        private static string _name = "Rocket Launcher";
        private static string _gunItemTextureName = "launcher_rocket";
        private static Rectangle spriteBounds = new Rectangle(0, 137, 55, 20);

        public RocketLauncher()
            : base(_name, _gunItemTextureName)
        {
            _gunDictionary = ContentHandler.getTextureDictionary("Weapons/Guns/HeavyWeapons/RocketLauncher/rocketLauncherDict");
            _gunTexture = _gunDictionary.Texture;

            FireDelay = 100;
            ReloadSpeed = 00;
            // Bounds of the "rocket_launcher_base" entry, read once from the texture dictionary.
            _gunTextureBounds = _gunDictionary.TextureCollection[_gunTextureName];

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_ROCKET);

            SetAmmo(InventoryItemType.AMMO_ROCKET);

            BulletSpawnOffset = new Vector2(33, 12);
            NewInventoryItemType = InventoryItemType.ROCKET_LAUNCHER;
            _hidesBackArm = true;

            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/RocketLauncher/rocket_launcher_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/RocketLauncher/rocket_launcher_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/HeavyWeapons/RocketLauncher/rocket_launcher_reload"));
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
        /// Responds to "animationComplete" by leaving the fire or reload clip, to "recoilStart"
        /// with the recoil pose, and to "sfxTrigger" with the reload sound.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if(e.TriggerString == "animationComplete") {

                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    if (AmmoInClip <= 0)
                    {
                        Reload();
                        // Without spare rockets the local player's Reload starts no clip, so this
                        // returns the gun to hold rather than leaving "fire" current.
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
                    // The clip is refilled by ReloadEnd only once the reload clip ends, after
                    // which the delay blocks shots for 200 ms.
                    ReloadEnd();
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    _curDelayAfterReload = _delayAfterReload;
                }
            }
            else if(e.TriggerString == "recoilStart") {
                RecoilPosture = true;
            }
            else if (e.TriggerString == "sfxTrigger") {
                // Plays the reload sound unpositioned, at the moment marked by the reload clip's
                // keyframe.
                AudioHandler.PlaySoundFX("gun_reload_generic"); 
            }
        }

        /// <summary>
        /// Runs the base reload, then crossfades to the reload clip over 0.1. The local player
        /// needs rockets left in the inventory for the clip to play, while other players always get
        /// it.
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

            // Only a clip that is not full reloads on the key. Testing the crossfade target as
            // well stops a held key from calling Reload again during the blend.
            if (playerEntity.HoldingReload && AmmoInClip < ClipSize)
            {
                if (_holdAnimationPlayer.CurrentAnimation != "reload" && _holdAnimationPlayer.TransitionAnimation != "reload")
                {
                    Reload();
                }
            }

            // Unclamped countdown: with 16 ms frames the 200 ms delay reads 8 after 12 updates and
            // -8 on the 13th, then keeps falling. AllowAttack only tests for a value above zero.
            _curDelayAfterReload -= gameTime.ElapsedGameTime.Milliseconds;

            // Queries the gun bone's global position with offset (-25, 5) on each update, and the
            // result is not stored here.
            GetGlobalBonePosition(playerEntity, _gunBoneName, new Vector2(-25, 5));
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            int boneIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            // Caches the current pose's transform of the gun bone, whose index is looked up by
            // name on each call.
            _gunTransformation = holdAnimationPlayer.BoneTransformations[boneIndex];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void StartHoldAnimation()
        {
            _holdAnimationPlayer.StartAnimation("hold", false);
        }

        public override void PlayFireAnimation(PlayerEntity playerEntity)
        {
            // Starts the fire clip directly, with no crossfade.
            _holdAnimationPlayer.StartAnimation("fire", true);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("rocket_fire", playerEntity.CurGlobalCenter, 0);
            // Adds a uniform random spread in [-Spread, Spread) to the aim in radians.
            bulletRotation = bulletRotation + (float)((MathUtils.random.NextDouble() * (Spread * 2)) - Spread);

            // projectile speed
            Vector2 projectileSpeedVector = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(bulletRotation) - 90) * 16;

            // The rocket's velocity is the aim shifted by -90 degrees and scaled by 16, so an aim
            // of π radians (180 degrees) points along angle 90. It is added through EntityHandler
            // without a local-player check.
            Rocket rocket = new Rocket(bulletSpawnLocation.X, bulletSpawnLocation.Y, projectileSpeedVector, playerEntity);
            EntityHandler.AddTopProjectile(map, rocket);

            // muzzle flash
            float muzzleFlashRotation = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            // A flipped wielder turns the flash by 270 degrees instead of 90. For example, a hold
            // rotation of 0.5 radians (about 28.6 degrees) gives about 118.6 degrees unflipped and
            // 298.6 flipped.
            if (playerEntity.IsFlipped)
            {
                muzzleFlashRotation = muzzleFlashRotation + 270;
            }
            else
            {
                muzzleFlashRotation = muzzleFlashRotation + 90;
            }
            muzzleFlashRotation = (float)GeomUtils.DegreeToRadian(muzzleFlashRotation);

            // Next(3, 5) excludes 5, so 3 or 4 particles are created.
            int numParticles = MathUtils.random.Next(3, 5);
            for (int i = 0; i < numParticles; i++)
            {
                float particleChaos = 35;
                // Per-particle jitter in [-17.5, 17.5) degrees, half of the 35-degree chaos range
                // on each side.
                float rotationModifier = (float)GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * particleChaos) - (particleChaos / 2.0f));

                MuzzleFlashParticle particle = new MuzzleFlashParticle(bulletSpawnLocation,
                    muzzleFlashRotation + rotationModifier,
                    new Vector2(1, 1),
                    120);

                // One dynamic light of radius 5 is requested per particle, all at the spawn point.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);

                particle.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(particle);
            }
        }

        /// <summary>
        /// Refuses shots during the post-reload delay, any crossfade, or the fire or reload clip.
        /// From rest, an empty clip triggers Reload and the shot is refused.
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
