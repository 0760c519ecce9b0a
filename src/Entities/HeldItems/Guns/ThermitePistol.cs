/*
 * Defines a pistol that launches a ThermiteGlob in a jittered direction at a fixed speed factor,
 * then shows the same orange muzzle-flash burst as the 9mm pistol. The projectile is fixed rather
 * than chosen from the active ammo, and Fire plays no sound. GetStatString builds a four-line stat
 * block that mixes fixed text with handling and recoil percentages. The gun sprite is drawn at the
 * cached gun bone transform, and firing is locked during the fire and reload animations.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;
using System.Linq;
using System.Text;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class ThermitePistol : Pistol
    {
        static String _name = "Thermite Pistol";
        static String _gunItemTextureName = "gun_thermite";
        static String _gunAnimationTextureName = "pistol_thermite";

        public ThermitePistol() : base(_name, _gunItemTextureName, _gunAnimationTextureName)
        {
            BulletSpawnOffset = new Vector2(62, 4);

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_THERMITE_CHARGE);

            SetAmmo(InventoryItemType.AMMO_THERMITE_CHARGE);                       // set active ammo type

            NewInventoryItemType = InventoryItemType.PISTOL_THERMITE;
        }


        /// <summary>
        /// DPS and burn length are fixed text. Handling and recoil are the fields scaled by 100 and
        /// truncated to int; for example, HandlingSpeed 0.5 gives "Handling: 50%". Lines are joined
        /// by Environment.NewLine, with none after the recoil line.
        /// </summary>
        public override String GetStatString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DPS: ").Append(3).Append(Environment.NewLine);
            sb.Append("Burn Length: ").Append("10 seconds").Append(Environment.NewLine);
            sb.Append("Handling: ").Append((int)(HandlingSpeed * 100)).Append("%").Append(Environment.NewLine);
            sb.Append("Recoil: ").Append((int)(KickVal * 100)).Append("%");

            return sb.ToString();
        }

        protected override void LoadAnimations()
        {
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolFire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolHold"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolReload"));
            AddAnimation("pistolWhip", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolWhip"));
            AddAnimation("pistolCharge", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolCharge"));
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            var bone = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[bone];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // draw gun
            spriteBatch.Draw(_gunTexture, new Vector2(_gunTranformation.Position.X, _gunTranformation.Position.Y), _gunTextureBounds.Location,
                            Color.White, _gunTranformation.Rotation, _gunTextureBounds.Origin, new Vector2(1f, 1f), SpriteEffects.None, 0f);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            bulletRotation += (float)(MathUtils.random.NextDouble() * Spread * 2 - Spread);        // add a slight randomization to the bullets rotation
            // Converts the jittered rotation to degrees, subtracts 90 (the quarter-turn shift
            // other pistols apply in radians), and scales the direction by 20. For example,
            // rotation π/2 becomes 90° − 90° = 0°.
            var speed = GeomUtils.angleDegToVector(GeomUtils.RadianToDegree(bulletRotation) - 90) * 20;
            // Added directly with AddTopProjectile, so the active ammo type does not affect what
            // spawns, and GunDamageModifier is not passed.
            EntityHandler.AddTopProjectile(map, new ThermiteGlob(bulletSpawnLocation.X, bulletSpawnLocation.Y, speed, playerEntity));

            // The flash aims from the hold rotation: +90° unflipped, +270° flipped, then converted
            // back to radians.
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

            // The upper bound is exclusive, so 3 or 4 particles spawn, each within ±17.5° of the
            // flash direction.
            var particles = MathUtils.random.Next(3, 5);

            for (int i = 0; i < particles; i++)
            {
                var partRange = 35f;
                var partDegVariance = GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * partRange) - partRange / 2);
                var p2 = new MuzzleFlashParticle(bulletSpawnLocation, rot + (float)partDegVariance, new Vector2(0.5f, 0.5f), 75);
                // A dynamic light of radius 5 is requested once per particle, inside the loop.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                p2.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(p2);
            }
        }
        protected override Boolean AllowAttack(PlayerEntity playerEntity)
        {
            // No shot while the fire or reload animation is current; otherwise the base class
            // decides.
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
                return false;
            return base.AllowAttack(playerEntity);
        }
    }
}
