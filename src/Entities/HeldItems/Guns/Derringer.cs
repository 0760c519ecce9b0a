/*
 * Sets up the Derringer, a Pistol that accepts four ammo types, starts on AMMO_9MM, and draws its
 * whole hold-animation rig instead of Pistol's single gun sprite. A shot plays a positional sound,
 * turns the aim by a random amount within Spread either way, and passes one projectile of the
 * current ammo type to AddProjectileToWorld. It then scatters a few orange muzzle-flash particles
 * at the spawn point. AllowAttack refuses while the fire or reload animation is current and
 * otherwise returns Pistol.AllowAttack's answer. That base check can itself start a reload or call
 * OutOfAmmo on an empty clip.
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
    class Derringer : Pistol
    {
        /// <summary>
        /// Static, because a constructor initializer can only pass static members to base, not
        /// instance fields.
        /// </summary>
        static string _name = "Derringer";
        static string _gunItemTextureName = "duglette_shiv";

        /// <summary>
        /// Passing null as the animation texture name leaves Pistol's _gunTextureBounds unset; that
        /// is harmless only because DrawHeldItem is overridden below and never reads it.
        /// </summary>
        public Derringer()
            : base(_name, _gunItemTextureName, null)
        {
            // Pistol.CalculateHeldItemPositions looks this bone up by name, so it must exist in
            // the derringer animations loaded below.
            this._gunBoneName = "derringer";
            this.BulletSpawnOffset = new Vector2(63, 4);

            this.ReloadSpeed = 1f;

            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM);
            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_HIGHVELOCITY);
            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_RICOCHET);
            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_CRAWLER_DART);
            // SetAmmo runs after the list is filled, and its starting type is one of the four just
            // added.
            this.SetAmmo(InventoryItemType.AMMO_9MM);


            this.NewInventoryItemType = InventoryItemType.DERRINGER;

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
            // The keys fire, hold and reload are the exact strings Pistol's trigger handler,
            // Reload and AllowAttack compare against, so renaming one breaks the fire-to-hold and
            // reload cycle. Pistol's pistolWhip and pistolCharge are not registered, since base is
            // not called.
            AddAnimation("fire", ContentHandler.GetAnimation("Animations/Pistols/derringer/derringer_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Pistols/derringer/derringer_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Animations/Pistols/derringer/derringer_reload"));
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Draws the animated rig, gun included, in white with no extra offset.
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("mk3_fire", playerEntity.CurGlobalCenter);

            // apply random spread
            bulletRotation += (float)(MathUtils.random.NextDouble() * (Spread * 2) - Spread);

            // The rotation above was shifted by NextDouble()*(2*Spread) - Spread, which falls in
            // [-Spread, Spread); with Spread 0.1 and a draw of 0.75 the shift is 0.15 - 0.1 =
            // 0.05.
            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            // muzzleflash //
            float muzzleParticleRotation = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            // HoldRotation is taken to degrees so a quarter or three-quarter turn can be added: a
            // HoldRotation of 0 gives 90 degrees unflipped and 270 flipped, then the sum goes back
            // to radians.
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
                // NextDouble()*35 - 17.5 spreads each particle within [-17.5, 17.5) degrees of the
                // flash direction; a draw of 0.2 gives 7 - 17.5 = -10.5 degrees.
                float randRotOffsetDeg = (float)(MathUtils.random.NextDouble() * halfWidth) - halfWidth / 2;
                float randRotOffsetRad = (float)GeomUtils.DegreeToRadian(randRotOffsetDeg);

                MuzzleFlashParticle newMuzzleFlashParticle = new MuzzleFlashParticle(bulletSpawnLocation, muzzleParticleRotation + randRotOffsetRad, new Vector2(0.5f, 0.5f), 75);

                // Runs once per particle, each time at the same spawn location with radius 5.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);

                newMuzzleFlashParticle.Color = Color.Orange;

                map.AboveLightingManualParticles.Add(newMuzzleFlashParticle);
            }
            // end muzzleflash //
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // Refuses a second shot until the fire animation has finished, so the fire rate
            // follows that animation's length.
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
            {
                return false;
            }

            // if standard requirements are met (ie cooldown is over, enough ammo is in clip etc)
            return base.AllowAttack(playerEntity);
        }
    }
}
