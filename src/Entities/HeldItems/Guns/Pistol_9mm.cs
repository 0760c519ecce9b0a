/*
 * Defines a pistol held item. Firing plays a positional gunshot, jitters the aim, spawns one
 * projectile chosen by the active ammo type, and adds a small orange muzzle-flash burst with
 * dynamic light. The constructor sets the spawn offset, reload speed and accepted ammo types, then
 * selects the starting ammo. CalculateHeldItemPositions caches the hold animation's gun bone
 * transform, and DrawHeldItem draws from that cached value, so the draw depends on the lookup
 * having run first. AllowAttack refuses new shots while the fire or reload animation is playing.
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
    class Pistol_9mm : Pistol
    {
        static String _name = "9mm Pistol";
        static String _gunItemTextureName = "gun_9mm";
        static String _gunAnimationTextureName = "pistol_9mm";

        public Pistol_9mm() : base(_name, _gunItemTextureName, _gunAnimationTextureName)
        {
            BulletSpawnOffset = new Vector2(65, 4);

            ReloadSpeed = 1;

            // Registers the four ammo types this pistol accepts; the SetAmmo call below starts the
            // gun on the first of them.
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM);
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_HIGHVELOCITY);
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_RICOCHET);
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_CRAWLER_DART);


            SetAmmo(InventoryItemType.AMMO_9MM);                       // set active ammo type

            NewInventoryItemType = InventoryItemType.PISTOL_9MM;
        }

        protected override void LoadAnimations()
        {
            // Animations are stored under fixed keys. AllowAttack compares against "fire" and
            // "reload", so renaming those keys would silently disable the attack lock.
            AddAnimation("fire", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolFire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolHold"));
            AddAnimation("reload", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolReload"));
            AddAnimation("pistolWhip", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolWhip"));
            AddAnimation("pistolCharge", ContentHandler.GetAnimation("Weapons/Guns/Pistol/pistolCharge"));
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            // Finds the gun bone by name in the current hold animation and keeps its transform for
            // DrawHeldItem to position and rotate the sprite.
            var bone = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[bone];
        }

        /// <summary>
        /// Draws the single gun texture at the cached bone position and rotation, at scale 1 with
        /// no flip. It is tinted with the player's draw color so the gun matches the player's tint.
        /// </summary>
        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // draw gun
            spriteBatch.Draw(_gunTexture, new Vector2(_gunTranformation.Position.X, _gunTranformation.Position.Y), _gunTextureBounds.Location,
                            _curPlayerEntity._drawColor, _gunTranformation.Rotation, _gunTextureBounds.Origin, new Vector2(1f, 1f), SpriteEffects.None, 0f);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("Gunshot9mm", playerEntity.CurGlobalCenter);

            // With spread s the offset is uniform in [-s, s) radians. For example, s = 0.1 and
            // NextDouble 0.25 give 0.25 × 0.2 − 0.1 = −0.05.
            bulletRotation += (float)(MathUtils.random.NextDouble() * Spread * 2 - Spread);        // add a slight randomization to the bullets rotation

            // The projectile kind comes from the active ammo type, and the gun's damage modifier
            // is handed to it.
            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            // The flash direction comes from the player's hold rotation, not the jittered bullet
            // angle. A quarter turn is added when unflipped and three quarters when flipped; for
            // example, hold rotation 0 unflipped gives 90°, or π/2 after conversion.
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

            // Random.Next excludes its upper bound, so this spawns 3 or 4 flash particles.
            var particles = MathUtils.random.Next(3, 5);

            for (int i = 0; i < particles; i++)
            {
                var partRange = 35f;
                // Each particle deviates uniformly within ±17.5° of the flash direction, a 35°
                // cone.
                var partDegVariance = GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * partRange) - partRange / 2);
                var p2 = new MuzzleFlashParticle(bulletSpawnLocation, rot + (float)partDegVariance, new Vector2(0.5f, 0.5f), 75);
                // The dynamic light is requested inside the loop, once per particle, at the spawn
                // point.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                p2.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(p2);
            }
        }
        protected override Boolean AllowAttack(PlayerEntity playerEntity)
        {
            // While the fire or reload animation is current no shot is allowed; otherwise the base
            // class decides.
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
                return false;
            return base.AllowAttack(playerEntity);
        }
    }
}
