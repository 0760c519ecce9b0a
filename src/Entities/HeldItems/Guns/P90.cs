/*
 * P90 submachine gun built on SMG: the constructor uses the 5.56 ammo type, hides the player's arm
 * bones and passes no animation texture, so drawing goes through its own animation player instead
 * of a separate gun sprite. Its animations are registered under the names the base class
 * transitions between ("fire", "hold", "reload"). Each shot plays a positional sound, spawns one
 * jittered projectile and a small burst of orange muzzle-flash particles with dynamic light.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class P90 : SMG
    {
        private static string _name = "P90";
        private static string _gunItemTextureName = "smg_p90";

        /// <summary>
        /// The null third argument leaves the base class's texture bounds unset, which is why
        /// DrawHeldItem is overridden below.
        /// </summary>
        public P90() : base(_name, _gunItemTextureName, null)
        {
            _gunBoneName = "p90_base";
            BulletSpawnOffset = new Vector2(61, 3);

            ReloadSpeed = 1f;
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_556);
            SetAmmo(InventoryItemType.AMMO_556);
            NewInventoryItemType = InventoryItemType.SMG_P90;
            _hidesBackArm = true;


            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        /// <summary>
        /// The keys must match the animation names that SMG transitions to and checks in its
        /// trigger handling.
        /// </summary>
        protected override void LoadAnimations()
        {
            AddAnimation("fire", ContentHandler.GetAnimation("Animations/SMGs/p90/p90_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/SMGs/p90/p90_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Animations/SMGs/p90/p90_reload"));
        }

        /// <summary>
        /// Draws the whole held animation rather than one bone-positioned sprite.
        /// </summary>
        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("p90_fire", playerEntity.CurGlobalCenter);
            // Adds a uniform random offset in [-Spread, Spread), for example Spread 0.1 gives a
            // jitter between -0.1 and just under 0.1 radians.
            bulletRotation += (float)(MathUtils.random.NextDouble() * (Spread * 2) - Spread);
            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);
            // Turns the hold rotation a quarter turn: 90 degrees when facing normally, 270 when
            // flipped, so a hold rotation of 0 gives 90 or 270.
            float angle = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            if (playerEntity.IsFlipped)
                angle += 270;
            else
                angle += 90;
            angle = (float)GeomUtils.DegreeToRadian(angle);
            // The upper bound is exclusive, so this yields 3 or 4 particles.
            int particleNumber = MathUtils.random.Next(3, 5);
            for (int i = 0; i < particleNumber; i++)
            {
                float overallSpread = 35;
                // Random offset of -17.5 to under 17.5 degrees around the muzzle angle, converted
                // to radians.
                float extraSpread = (float)GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * overallSpread) - (overallSpread / 2));
                var muzzleParticle = new MuzzleFlashParticle(bulletSpawnLocation, angle + extraSpread, new Vector2(0.5f, 0.5f), 75);
                // Called once per particle, so the light is added three or four times per shot.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                muzzleParticle.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(muzzleParticle);
            }
        }
    }
}
