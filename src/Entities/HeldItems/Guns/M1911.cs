/*
 * Sets up the M1911, a Pistol limited to AMMO_45ACP that draws its hold-animation rig in place of
 * Pistol's lone gun sprite. A shot plays the 1911_fire sound at the player's center and adds
 * random deviation of up to Spread either way. It then spawns one projectile of the current ammo
 * type and sprays a handful of orange muzzle-flash particles at the spawn point. AllowAttack
 * refuses during the fire or reload animations, then applies Pistol.AllowAttack's post-reload
 * delay and empty-clip handling.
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
    class M1911 : Pistol
    {
        static string _name = "M1911";
        static string _gunItemTextureName = "gun_1911";

        /// <summary>
        /// The null animation texture name means Pistol never gets texture bounds for this gun;
        /// DrawHeldItem below draws the animation instead, so none are needed.
        /// </summary>
        public M1911()
            : base(_name, _gunItemTextureName, null)
        {
            // Must name a bone present in the 1911 animations, since CalculateHeldItemPositions
            // looks this name up.
            this._gunBoneName = "1911_base";
            this.BulletSpawnOffset = new Vector2(62, 3);

            this.ReloadSpeed = 1f;

            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_45ACP);
            // Only one ammo type is allowed, and it is also the starting type.
            this.SetAmmo(InventoryItemType.AMMO_45ACP);


            this.NewInventoryItemType = InventoryItemType.M1911;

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
            // These three keys are the strings the Pistol logic matches CurrentAnimation against;
            // the base-only pistolWhip and pistolCharge animations are not registered because base
            // is not called.
            AddAnimation("fire", ContentHandler.GetAnimation("Animations/Pistols/1911/1911_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Pistols/1911/1911_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Animations/Pistols/1911/1911_reload"));
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Draws the full animated rig rather than the single sprite Pistol would place at the
            // gun bone.
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("1911_fire", playerEntity.CurGlobalCenter);

            // apply random spread
            bulletRotation += (float)(MathUtils.random.NextDouble() * (Spread * 2) - Spread);

            // The rotation now differs from the aim by NextDouble()*2*Spread - Spread: a draw of 0
            // gives -Spread, and draws near 1 approach +Spread.
            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            // muzzleflash //
            float muzzleParticleRotation = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            // Converting to degrees lets 90 be added when facing normally and 270 when flipped;
            // HoldRotation 0 flipped gives 270 degrees, which is converted back to radians.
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
                // Each particle gets its own offset in [-17.5, 17.5) degrees; a draw of 0.5 gives
                // 0, straight along the flash direction.
                float randRotOffsetDeg = (float)(MathUtils.random.NextDouble() * halfWidth) - halfWidth / 2;
                float randRotOffsetRad = (float)GeomUtils.DegreeToRadian(randRotOffsetDeg);

                MuzzleFlashParticle newMuzzleFlashParticle = new MuzzleFlashParticle(bulletSpawnLocation, muzzleParticleRotation + randRotOffsetRad, new Vector2(0.5f, 0.5f), 75);

                // Called inside the loop, so it runs once per particle at the spawn location.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                

                newMuzzleFlashParticle.Color = Color.Orange;

                map.AboveLightingManualParticles.Add(newMuzzleFlashParticle);
            }
            // end muzzleflash //
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // The next shot waits until the fire animation completes and the switch back to hold
            // ends, because Pistol.AllowAttack also refuses while transitioning.
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
            {
                return false;
            }

            // if standard requirements are met (ie cooldown is over, enough ammo is in clip etc)
            return base.AllowAttack(playerEntity);
        }
    }
}
