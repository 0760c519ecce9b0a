/*
 * Base for shotguns: Fire spawns NumPellets pellets, each with its own spread and speed, and adds
 * a muzzle flash. A completed reload animation calls ReloadEnd, returns to hold and starts a 200
 * ms cooldown. Update counts the cooldown down and AllowAttack checks it. AllowAttack also refuses
 * during an animation transition, fire or reload, and starts a reload when the clip is empty.
 * PumpShotgun replaces this reload and attack flow with its own.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Demina;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Audio;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class Shotgun : Gun
    {

        /// <summary>
        /// Bone whose transform CalculateHeldItemPositions uses to place the sprite.
        /// </summary>
        protected String GunBoneName;
        protected BoneTransformation _gunTranformation;
        protected TextureBounds _gunTextureBounds;

        /// <summary>
        /// Milliseconds that AllowAttack waits after a completed reload.
        /// </summary>
        protected int _delayAfterReload = 200;
        /// <summary>
        /// Set to _delayAfterReload when a reload animation completes, and reduced by the elapsed
        /// milliseconds on every Update. It keeps falling below zero, which AllowAttack treats the
        /// same as zero.
        /// </summary>
        protected int _curDelayAfterReload;

        /// <summary>
        /// Pellets per shot: Fire spawns this many and GetStatString shows the count.
        /// </summary>
        public int NumPellets;

        public Shotgun( String name, String pistolItemTextureName, String pistolAnimationTextureName, String gunBoneName)
            : base(name, pistolItemTextureName)
        {
            GunBoneName = gunBoneName;

            _hidesBackArm = true;
        }

        public override string GetStatString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("Num Pellets: ").Append(NumPellets).Append(Environment.NewLine);
            // Fractions are shown as truncated percentages: Spread 0.155 shows 15, and
            // HandlingSpeed 1.2 shows Handling: 120%.
            builder.Append("Spread: ").Append((int)(Spread * 100)).Append(Environment.NewLine);
            builder.Append("Handling: ").Append((int)(HandlingSpeed * 100)).Append("%").Append(Environment.NewLine);
            builder.Append("Recoil: ").Append((int)(KickVal * 100)).Append("%");

            return builder.ToString();
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            // Only the animationComplete trigger is handled here, and every trigger, including
            // that one, is passed on to the base handler afterwards.
            if (e.TriggerString == "animationComplete")
            {
                if (_holdAnimationPlayer.CurrentAnimation == "fire")
                {
                    if (AmmoInClip <= 0) {
                        Reload();
                    } else
                    {
                        _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                    }
                } else if (_holdAnimationPlayer.CurrentAnimation == "reload")
                {
                    ReloadEnd();

                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);

                    _curDelayAfterReload = _delayAfterReload;
                }
            }

            base.KeyframeTriggerEvent(sender, e);
        }

        public override void Reload()
        {
            base.Reload();

            if (_curPlayerEntity == SpaceGame._playerEntity)
            {
                // Only the local player's ammo decides between the reload and hold animations;
                // other players always get the reload animation.
                if (GetAmmoRemaining(CurAmmoType) - AmmoInClip > 0)
                {
                    _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
                }
                else
                {
                    _holdAnimationPlayer.TransitionToAnimation("hold", 0.1f);
                }
            } else
            {
                _holdAnimationPlayer.TransitionToAnimation("reload", 0.1f);
            }
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            int boneTransformIndex = holdAnimationPlayer.GetBoneTransformIndex(GunBoneName);

            _gunTranformation = holdAnimationPlayer.BoneTransformations[boneTransformIndex];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(_gunTexture, new Vector2(_gunTranformation.Position.X, _gunTranformation.Position.Y),
                new Rectangle(_gunTextureBounds.Location.X, _gunTextureBounds.Location.Y, _gunTextureBounds.Location.Width, _gunTextureBounds.Location.Height),
                Color.White, _gunTranformation.Rotation, _gunTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0);
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            _curDelayAfterReload -= gameTime.ElapsedGameTime.Milliseconds;
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            for (int i = 0; i < NumPellets; i++)
            {
                // Each pellet gets its own rotation offset, uniform in [-Spread, Spread), and its
                // own speed, uniform in [50, 65).
                float newRotation = bulletRotation + (float)(MathUtils.random.NextDouble() * Spread * 2 - Spread);
                float velocity = 50f + (float)(MathUtils.random.NextDouble() * 15);

                // Pellets are 5 by 5 and start at the spawn point, carrying the firing player and
                // GunDamageModifier.
                EntityHandler.AddTopProjectile(map, new ShotgunPellet(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, newRotation, playerEntity, velocity, GunDamageModifier));
            }

            // Same flash angle as the SMGs: the hold rotation in degrees plus 90, or plus 270 when
            // flipped, converted back to radians.
            float playerRotation = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);

            if (playerEntity.IsFlipped)
                playerRotation += 270;
            else
                playerRotation += 90;

            playerRotation = (float)GeomUtils.DegreeToRadian(playerRotation);

            MuzzleFlash(map, bulletSpawnLocation, playerRotation);
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // Refuses while the cooldown is running, during any transition, or while fire or
            // reload is the current animation.
            if (_curDelayAfterReload > 0 || _holdAnimationPlayer.Transitioning || _holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
                return false;

            else if (AmmoInClip <= 0)
            {
                // An empty clip starts a reload from the attack attempt itself, and that attempt
                // still fails.
                Reload();
                return false;
            }
            else
                return true;
        }
    }
}
