/*
 * Sets up the Marksman Pistol, a Pistol restricted to AMMO_308 that draws its animated hold rig in
 * place of Pistol's lone gun sprite. Fire plays the marksman_pistol_fire sound at the player's
 * center and applies random spread within Spread. It spawns one projectile of the current ammo
 * type and emits a few orange muzzle-flash particles at the bullet spawn point. AllowAttack turns
 * shots away during the fire and reload animations, then applies Pistol.AllowAttack's delay,
 * animation and clip checks.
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
    class MarksmanPistol : Pistol
    {
        /// <summary>
        /// Static fields, since only static members can be used in the base constructor call.
        /// </summary>
        static string _name = "Marksman Pistol";
        static string _gunItemTextureName = "gun_marksmanpistol";

        /// <summary>
        /// The null animation texture name leaves _gunTextureBounds unset in Pistol; the
        /// DrawHeldItem override below means it is never read.
        /// </summary>
        public MarksmanPistol()
            : base(_name, _gunItemTextureName, null)
        {
            // Must match the gun bone in the marksmanPistol animations, because
            // CalculateHeldItemPositions finds it by this name.
            this._gunBoneName = "marksmanPistol_base";
            this.BulletSpawnOffset = new Vector2(85, 1);

            this.ReloadSpeed = 1f;

            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_308);
            // The only allowed ammo type is also the starting one.
            this.SetAmmo(InventoryItemType.AMMO_308);


            this.NewInventoryItemType = InventoryItemType.MARKSMAN_PISTOL;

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
            // Keys fire, hold and reload are the strings Pistol's animation logic checks, so they
            // must not change; pistolWhip and pistolCharge are not added.
            AddAnimation("fire", ContentHandler.GetAnimation("Animations/Pistols/marksmanPistol/marksmanPistol_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Pistols/marksmanPistol/marksmanPistol_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Animations/Pistols/marksmanPistol/marksmanPistol_reload"));
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Draws the full animated rig rather than Pistol's sprite at the gun bone.
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("marksman_pistol_fire", playerEntity.CurGlobalCenter);

            // apply random spread
            bulletRotation += (float)(MathUtils.random.NextDouble() * (Spread * 2) - Spread);

            // The rotation now carries a random offset in [-Spread, Spread); with Spread 0.05 a
            // draw of 0.5 adds nothing.
            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            // muzzleflash //
            float muzzleParticleRotation = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            // Adds 270 degrees when flipped and 90 otherwise, working in degrees before converting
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
                // Each particle is offset within [-17.5, 17.5) degrees of the base direction; a
                // draw of 0.1 gives -14 degrees.
                float randRotOffsetDeg = (float)(MathUtils.random.NextDouble() * halfWidth) - halfWidth / 2;
                float randRotOffsetRad = (float)GeomUtils.DegreeToRadian(randRotOffsetDeg);

                MuzzleFlashParticle newMuzzleFlashParticle = new MuzzleFlashParticle(bulletSpawnLocation, muzzleParticleRotation + randRotOffsetRad, new Vector2(0.5f, 0.5f), 75);

                // Repeated for every particle at the spawn location with radius 5.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);


                newMuzzleFlashParticle.Color = Color.Orange;

                map.AboveLightingManualParticles.Add(newMuzzleFlashParticle);
            }
            // end muzzleflash //
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // The next shot waits for the fire animation to end, so the rate of fire follows the
            // animation's length.
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
            {
                return false;
            }

            // if standard requirements are met (ie cooldown is over, enough ammo is in clip etc)
            return base.AllowAttack(playerEntity);
        }
    }
}
