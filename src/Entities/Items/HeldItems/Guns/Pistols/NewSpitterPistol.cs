/*
 * An acid gun built on the rigged pistol that fires Round_Acid projectiles and sprays clouds of
 * spitter particles from its barrel bone. Its secondary attack, update and reload hooks only pass
 * through to the base class. Fire picks a muzzle point that shifts when the player is flipped and
 * adds random spread. It adds the acid round if spitter extract is loaded, then adds ten large and
 * twenty small clouds to the map's below-lighting particles, all moving along the shot direction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities.Items.HeldItems.Guns.Pistols
{
    class NewSpitterPistol : RiggedPistol
    {
        public NewSpitterPistol() : base(_itemName, _itemSpriteName)
        {
            this.Name = _itemName;
            this.NewInventoryItemType = InventoryItemType.ACID_GUN;
            // The base spawn offset is set here, but Fire works out its own spawn point from the
            // barrel bone.
            this.BulletSpawnOffset = new Vector2(65f, 34);

            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_SPITTER_EXTRACT);
            this.SetAmmo(InventoryItemType.AMMO_SPITTER_EXTRACT);

            this.StartHoldAnimation();

            // hide back arm
            this._hidesBackArm = true;
            this.hide("origin");
            this.hide("man_upperarm_front");
            this.hide("man_forearm_front");
            this.hide("man_upperarm_back");
            this.hide("man_forearm_back");
            this.hide("man_hand_front");
            this.hide("man_hand_back");
        }

        private static string _itemName = "Acid Gun";
        private static string _itemSpriteName = "gun_spitter";

        #region attributes

        /// <summary>
        /// Bone that the barrel offset in Fire is measured from.
        /// </summary>
        private static string _baseBoneName = "spitter_gun_base";
        /// <summary>
        /// Offset from the base bone to the muzzle for an unflipped player.
        /// </summary>
        private static Vector2 _barrelOffset = new Vector2(55, 15);
        private static Vector2 _laserPointerOffset = new Vector2(23, 6);

        #endregion

        #region vars

        private bool _laserOn = false;

        #region beam

        private Vector2 _beamBegin = Vector2.Zero;
        private Vector2 _beamEnd = Vector2.Zero;

        #endregion

        #region acid particle effects

        /// <summary>
        /// Both colours work out to (204, 51, 204), since 255 * 0.8 truncates to 204 and 255 * 0.2
        /// truncates to 51.
        /// </summary>
        private Color _spitStartColor = new Color((int)(255d * 0.8d), (int)(255d * .2d), (int)(255 * .8d));
        private Color _spitEndColor = new Color((int)(255d * 0.8d), (int)(255d * .2d), (int)(255 * .8d));

        /// <summary>
        /// Large clouds start at a random fraction of this scale and small ones at up to half of
        /// it, and both lerp toward the end scale.
        /// </summary>
        private Vector2 _spitStartScale = new Vector2(0.07f, 0.07f);
        private Vector2 _spitEndScale = new Vector2(0.05f, 0.05f);

        #endregion

        #endregion

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
        }

        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);
        }

        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.SecondaryAttackUpdate(gameTime, playerEntity);
        }

        public override void SecondaryAttackStop(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStop(playerEntity);
        }

        public override void ReloadEnd()
        {
            base.ReloadEnd();
        }

        protected override void LoadAnimations()
        {
            // Animations
            this.AddAnimation("fire", ContentHandler.GetAnimation("Animations/Pistols/spitter/spitter_gun_fire"));
            this.AddAnimation("hold", ContentHandler.GetAnimation("Animations/Pistols/spitter/spitter_gun_idle"));
            this.AddAnimation("reload", ContentHandler.GetAnimation("Animations/Pistols/spitter/spitter_gun_reload"));
            this.AddAnimation("pistolWhip", ContentHandler.GetAnimation("Animations/Pistols/spitter/spitter_gun_melee_attack"));
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // determine where bullet is supposed to be spawned
            Vector2 bulletSpawnOffset = _barrelOffset;
            // _barrelOffset is a Vector2 struct copied into the local, so the 6-unit Y shift when
            // flipped leaves the static offset unchanged and turns (55, 15) into (55, 21).
            if (playerEntity.IsFlipped)
            {
                bulletSpawnOffset.Y += 6;
            }

            bulletSpawnLocation = GetGlobalBonePosition(playerEntity, _baseBoneName, bulletSpawnOffset);

            // play sfx
            AudioHandler.PlayPositionalSoundFX("spitter_gun_fire", playerEntity.CurGlobalCenter);

            // add spread
            bulletRotation += (float)(MathUtils.random.NextDouble() * (this.Spread * 2) - (this.Spread));

            // shoot
            if (_curAmmoType == InventoryItemType.AMMO_SPITTER_EXTRACT)
            {
                // The round is added only when spitter extract is the current ammo, while the
                // particle clouds below spawn in every case.
                EntityHandler.AddTopProjectile(map, new Round_Acid(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation, playerEntity, this.GunDamageModifier));
            }

            // particle effects

            // new spitter pistol acid particle effects: (large clouds - 10 of them, small clouds - 20 of them)
            Vector2 dir = GeomUtils.angleRadToVector(bulletRotation - (float)Math.PI / 2);
            int particleCount;

            // large clouds
            particleCount = 10;
            for (int i = 0; i < particleCount; i++)
            {
                // Large clouds move at 5 to 15 times dir and live for 3000.
                Vector2 speed = dir * (float)(MathUtils.random.NextDouble() * 10 + 5);
                SpitterSpitParticle sP = new SpitterSpitParticle(this, bulletSpawnLocation, speed, 3000);
                sP.DoLerpScale = true;
                // One random factor scales both axes, so the start scale is uniform and below
                // 0.07.
                sP.StartScale = _spitStartScale * (float)MathUtils.random.NextDouble();
                sP.EndScale = _spitEndScale;
                sP.DoLerpColor = true;
                sP.StartColor = _spitStartColor;
                sP.EndColor = _spitEndColor;
                // Large clouds use a colour lerp multiplier of 5, and small clouds use 2.
                sP.ColorLerpMultiplier = 5f;
                sP.DoLerpAlpha = true;
                sP.StartAlpha = 1.0f;
                sP.EndAlpha = 0.0f;

                // The sticking flags and the 0.5 damage scale are the same on large and small
                // clouds.
                sP._sticksToPlayers = true;
                sP._sticksToMobs = true;
                sP._damageScale = 0.5f;

                playerEntity._map.BelowLightingManualParticles.Add(sP);
            }

            // small clouds
            particleCount = 20;
            for (int i = 0; i < particleCount; i++)
            {
                // Small clouds move at 5 to 10 times dir, live for 1000 and start below a scale of
                // 0.035.
                Vector2 speed = dir * (float)(MathUtils.random.NextDouble() * 5 + 5);
                SpitterSpitParticle sP = new SpitterSpitParticle(this, bulletSpawnLocation, speed, 1000);
                sP.DoLerpScale = true;
                sP.StartScale = _spitStartScale * (float)MathUtils.random.NextDouble() / 2;
                sP.EndScale = _spitEndScale;
                sP.DoLerpColor = true;
                sP.StartColor = _spitStartColor;
                sP.EndColor = _spitEndColor;
                sP.ColorLerpMultiplier = 2f;
                sP.DoLerpAlpha = true;
                sP.StartAlpha = 1.0f;
                sP.EndAlpha = 0.0f;

                sP._sticksToPlayers = true;
                sP._sticksToMobs = true;
                sP._damageScale = 0.5f;

                playerEntity._map.BelowLightingManualParticles.Add(sP);
            }
        }
    }
}
