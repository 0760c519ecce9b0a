/*
 * Sets up the Machine Pistol, a Pistol taking four 9mm-family and dart ammo types that draws its
 * animated hold rig rather than Pistol's single sprite. Its Fire routine follows the other
 * pistols: a positional sound, a random spread within Spread, one projectile of the current ammo
 * type and a fan of orange muzzle-flash particles. Its AllowAttack replaces Pistol's entirely. A
 * shot is allowed whenever _curFireTime has reached _fireDelay, even while the fire animation
 * plays, which zeroes that timer. An empty clip still starts a reload or calls OutOfAmmo.
 */
using SignsOfLife.Utils;
using SignsOfLife.Maps;
using SignsOfLife.Entities.Items;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Demina;

using SignsOfLife.Particles;
using SignsOfLife.Audio;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class MachinePistol : Pistol
    {
        static string _name = "Machine Pistol";
        static string _gunItemTextureName = "gun_machinepistol";

        /// <summary>
        /// The null animation texture name leaves Pistol's sprite bounds unset, which works because
        /// DrawHeldItem below draws the animation.
        /// </summary>
        public MachinePistol()
            : base(_name, _gunItemTextureName, null)
        {
            // CalculateHeldItemPositions looks up this bone name in the machinePistol animations.
            this._gunBoneName = "machinePistol_base";
            this.BulletSpawnOffset = new Vector2(50, 0);

            this.ReloadSpeed = 1f;

            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM);
            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_HIGHVELOCITY);
            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_RICOCHET);
            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_CRAWLER_DART);
            // SetAmmo runs after the four allowed types are listed, starting on AMMO_9MM.
            this.SetAmmo(InventoryItemType.AMMO_9MM);


            this.NewInventoryItemType = InventoryItemType.MACHINE_PISTOL;

            // shared values here
            _hidesBackArm = true;
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        protected override void LoadAnimations()
        {
            // Pistol's trigger handler, Reload and the check below compare against these three key
            // strings.
            AddAnimation("fire", ContentHandler.GetAnimation("Animations/Pistols/machinePistol/machinePistol_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Pistols/machinePistol/machinePistol_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Animations/Pistols/machinePistol/machinePistol_reload"));
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Draws the whole animated rig in white with no offset.
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("machine_pistol_fire", playerEntity.CurGlobalCenter);

            // apply random spread
            bulletRotation += (float)(MathUtils.random.NextDouble() * (Spread * 2) - Spread);

            // The rotation was shifted above by a value in [-Spread, Spread); Spread 0.1 with a
            // draw of 0.9 adds 0.08.
            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            // muzzleflash //
            float muzzleParticleRotation = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            // Flipped adds 270 degrees, unflipped adds 90, applied in degrees and then converted
            // back to radians.
            if (playerEntity.IsFlipped)
            {
                muzzleParticleRotation += 270;
            }
            else
            {
                muzzleParticleRotation += 90;
            }

            muzzleParticleRotation = (float)GeomUtils.DegreeToRadian(muzzleParticleRotation);
            int minNumGenerate = 3;
            int maxNumGenerate = 5;
            int muzzleParticles = MathUtils.random.Next(minNumGenerate, maxNumGenerate);
            for (int i = 0; i < muzzleParticles; i++)
            {
                float halfWidth = 35.0f;
                // Offsets stay within [-17.5, 17.5) degrees; a draw of 0.8 gives 28 - 17.5 = 10.5.
                float randRotOffsetDeg = (float)(MathUtils.random.NextDouble() * halfWidth) - halfWidth / 2;
                float randRotOffsetRad = (float)GeomUtils.DegreeToRadian(randRotOffsetDeg);

                MuzzleFlashParticle newMuzzleFlashParticle = new MuzzleFlashParticle(bulletSpawnLocation, muzzleParticleRotation + randRotOffsetRad, new Vector2(0.5f, 0.5f), 75);

                // Once per particle, at the same spawn location with radius 5.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);


                newMuzzleFlashParticle.Color = Color.Orange;

                map.AboveLightingManualParticles.Add(newMuzzleFlashParticle);
            }
            // end muzzleflash //
        }

        /// <summary>
        /// Does not call Pistol.AllowAttack, so Pistol's post-reload delay never blocks this gun.
        /// </summary>
        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // TransitionAnimation is checked as well, so shots stop as soon as a switch to reload
            // begins, not only once reload is current.
            if (_holdAnimationPlayer.CurrentAnimation == "reload" || _holdAnimationPlayer.TransitionAnimation == "reload")
            {
                return false;
            }

            // An empty clip starts a reload when reserve ammo remains and otherwise calls
            // OutOfAmmo; either way this attempt fails.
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

            // Reaching _fireDelay allows a shot even mid fire animation and zeroes the timer: with
            // a delay of 100 and a timer of 130 it fires and restarts from 0, dropping the extra
            // 30.
            if (_curFireTime >= _fireDelay)
            {
                _curFireTime = 0f;
                return true;
            }

            // Before the delay runs out, a shot is still allowed from the hold animation with no
            // transition; it is refused only while transitioning or while fire plays.
            if (_holdAnimationPlayer.Transitioning || _holdAnimationPlayer.CurrentAnimation == "fire")
            {
                return false;
            }
            return true;
        }
    }
}
