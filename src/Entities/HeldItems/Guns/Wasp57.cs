/*
 * Defines a pistol whose firing path matches the 9mm pistol's: a positional firing sound, spread
 * jitter, a projectile picked from the active ammo type, and an orange muzzle flash. Unlike the
 * 9mm, it draws its whole hold animation, hides the player's arm, hand and origin bones, and does
 * not override CalculateHeldItemPositions. AllowAttack blocks firing during the fire and reload
 * animations.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class Wasp57 : Pistol
    {
        static String _name = "57 Wasp";
        static String _gunItemTextureName = "gun_57wasp";


        /// <summary>
        /// Passes null for the animation texture name; DrawHeldItem renders the hold animation
        /// player instead of a separate gun texture.
        /// </summary>
        public Wasp57() : base(_name, _gunItemTextureName, null)
        {
            // Set after the base constructor; it must name a bone present in the 57wasp
            // animations.
            _gunBoneName = "57wasp_base";
            BulletSpawnOffset = new Vector2(63, 4);

            ReloadSpeed = 1;

            // AMMO_556 is both the only registered ammo type and the starting one.
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_556);
            SetAmmo(InventoryItemType.AMMO_556);

            NewInventoryItemType = InventoryItemType.WASP_57;

            // Hides the player's arm, hand and origin bones while held, since the gun's own
            // animation is what gets drawn.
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
            AddAnimation("fire", ContentHandler.GetAnimation("Animations/Pistols/57wasp/57wasp_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Pistols/57wasp/57wasp_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Animations/Pistols/57wasp/57wasp_reload"));
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Draws the full hold animation in white with no offset.
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("57wasp_fire", playerEntity.CurGlobalCenter);

            // The offset is uniform in [-Spread, Spread) radians; for example, Spread 0.1 with
            // NextDouble 0.75 gives +0.05.
            bulletRotation += (float)(MathUtils.random.NextDouble() * Spread * 2 - Spread);        // add a slight randomization to the bullets rotation

            // The projectile kind follows the active ammo, with the gun's damage modifier passed
            // on.
            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            // The flash direction is the hold rotation plus 90° unflipped or 270° flipped; for
            // example, 0 unflipped gives π/2.
            var rot = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            if (playerEntity.IsFlipped)
            {
                rot += 270;
            }
            else
            {
                rot += 90;
            }

            rot = (float)GeomUtils.DegreeToRadian(rot);

            // Spawns 3 or 4 flash particles, each within ±17.5° of that direction, with one light
            // request per particle.
            var particles = MathUtils.random.Next(3, 5);

            for (int i = 0; i < particles; i++)
            {
                var partRange = 35f;
                var partDegVariance = GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * partRange) - partRange / 2);
                var p2 = new MuzzleFlashParticle(bulletSpawnLocation, rot + (float)partDegVariance, new Vector2(0.5f, 0.5f), 75);
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                p2.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(p2);
            }
        }
        protected override Boolean AllowAttack(PlayerEntity playerEntity)
        {
            // Returns false during the fire or reload animation; otherwise the base class decides.
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
                return false;
            return base.AllowAttack(playerEntity);
        }
    }
}
