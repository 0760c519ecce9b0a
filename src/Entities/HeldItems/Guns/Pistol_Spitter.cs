/*
 * Defines a pistol that fires no projectile. Each shot releases 30 SpitterSpitParticles along the
 * aim: ten fast, larger, longer-lived ones and twenty slower, smaller, shorter-lived ones. Every
 * particle is flagged to stick to players and mobs and carries a _damageScale of 0.5. Fire plays
 * no sound and adds no spread jitter. The gun is drawn as one white texture at the hold
 * animation's gun bone, which CalculateHeldItemPositions caches before DrawHeldItem uses it.
 * AllowAttack blocks shots during the fire and reload animations.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    class Pistol_Spitter : Pistol
    {
        static String _name = "Spitter Pistol";
        static String _gunItemTextureName = "gun_spitter_old";
        static String _gunAnimationTextureName = "pistol_spitter";
        Color _spitStartColor = new Color(1, 0.5f, 1);
        Color _spitEndColor = new Color(0.35f, 0, 0.75f);
        Vector2 _spitStartScale = new Vector2(0.07f, 0.07f);
        Vector2 _spitEndScale = new Vector2(0.05f, 0.05f);

        /// <summary>
        /// ReloadSpeed is not assigned here, so it keeps whatever value the base class gives it.
        /// </summary>
        public Pistol_Spitter() : base(_name, _gunItemTextureName, _gunAnimationTextureName)
        {
            BulletSpawnOffset = new Vector2(65, 4);

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_SPITTER_EXTRACT);

            SetAmmo(InventoryItemType.AMMO_SPITTER_EXTRACT);               // set active ammo type

            NewInventoryItemType = InventoryItemType.PISTOL_SPITTER;
        }

        /// <summary>
        /// Returns a fixed stat line rather than computing one from the gun's values.
        /// </summary>
        public override String GetStatString()
        {
            return "DPS: Varies";
        }

        protected override void LoadAnimations()
        {
            // Fire and reload must keep these key names, because AllowAttack checks the current
            // animation against them.
            AddAnimation("fire", ContentHandler.GetAnimation("Animations/Pistols/pistolFire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/Pistols/pistolHold"));
            AddAnimation("reload", ContentHandler.GetAnimation("Animations/Pistols/pistolReload"));
            AddAnimation("pistolWhip", ContentHandler.GetAnimation("Animations/Pistols/pistolWhip"));
            AddAnimation("pistolCharge", ContentHandler.GetAnimation("Animations/Pistols/pistolCharge"));
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            // Caches the gun bone's transform from the hold animation for DrawHeldItem.
            var bone = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[bone];
        }

        /// <summary>
        /// Uses plain white, so unlike the 9mm pistol this sprite ignores the player's draw color.
        /// </summary>
        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // draw gun
            spriteBatch.Draw(_gunTexture, new Vector2(_gunTranformation.Position.X, _gunTranformation.Position.Y), _gunTextureBounds.Location,
                            Color.White, _gunTranformation.Rotation, _gunTextureBounds.Origin, new Vector2(1f, 1f), SpriteEffects.None, 0f);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {

            // bulletRotation is used as given, with no random spread, shifted back a quarter turn
            // (π/2) to form the spray direction.
            var vector = GeomUtils.angleRadToVector(bulletRotation - MathUtils.PiOver2);

            var amnt = 10;
            for (int i = 0; i < amnt; i++)
            {
                // First wave: the speed multiplier is uniform in [5, 25); for example, NextDouble
                // 0.5 gives 15.
                var dir = vector * (float)((MathUtils.random.NextDouble() * 20) + 5);
                var ed = new SpitterSpitParticle(this, bulletSpawnLocation, dir, 3000);
                ed.DoLerpScale = true;
                // Start scale is 0–2 times _spitStartScale; for example, NextDouble 0.5 gives
                // exactly 0.07.
                ed.StartScale = _spitStartScale * (float)MathUtils.random.NextDouble() * 2;
                ed.EndScale = _spitEndScale;
                ed.DoLerpColor = true;
                ed.StartColor = _spitStartColor;
                ed.EndColor = _spitEndColor;
                ed.ColorLerpMultiplier = 5;
                ed.DoLerpAlpha = true;
                ed.StartAlpha = 1f;
                ed.EndAlpha = 0;
                ed._sticksToPlayers = true;
                ed._sticksToMobs = true;
                // Every particle in both waves gets _damageScale 0.5.
                ed._damageScale = 0.5f;
                playerEntity._map.BelowLightingManualParticles.Add(ed);
            }
            // Second wave of 20: the speed multiplier is in [5, 10), the life value is 1000, and
            // the color multiplier is 2. The start scale is 0–0.5 times base; for example,
            // NextDouble 0.5 gives 0.0175.
            amnt = 20;
            for (int i = 0; i < amnt; i++)
            {
                var dir = vector * (float)((MathUtils.random.NextDouble() * 5) + 5);
                var ed = new SpitterSpitParticle(this, bulletSpawnLocation, dir, 1000);
                ed.DoLerpScale = true;
                ed.StartScale = _spitStartScale * (float)MathUtils.random.NextDouble() / 2;
                ed.EndScale = _spitEndScale;
                ed.DoLerpColor = true;
                ed.StartColor = _spitStartColor;
                ed.EndColor = _spitEndColor;
                ed.ColorLerpMultiplier = 2;
                ed.DoLerpAlpha = true;
                ed.StartAlpha = 1f;
                ed.EndAlpha = 0;
                ed._sticksToPlayers = true;
                ed._sticksToMobs = true;
                ed._damageScale = 0.5f;
                playerEntity._map.BelowLightingManualParticles.Add(ed);
            }
        }
        protected override Boolean AllowAttack(PlayerEntity playerEntity)
        {
            // Firing is refused while the fire or reload animation plays; otherwise the base class
            // decides.
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
                return false;
            return base.AllowAttack(playerEntity);
        }
    }
}
