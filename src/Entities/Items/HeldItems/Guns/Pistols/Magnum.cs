/*
 * A rigged magnum pistol that fires .357 rounds from its barrel bone with random spread,
 * muzzle-flash particles and light, and shows a laser sight while the secondary attack is held.
 * SecondaryAttackStart sets the laser flag and plays the toggle-on sound. SecondaryAttackUpdate
 * then marches a ray each frame from the laser bone along the firing arm's aim until it meets a
 * tile that blocks light or a living nearby mob, stores the beam ends and sets
 * DrawEffectThisFrame. DrawEffect renders that stored beam, and SecondaryAttackStop plays the
 * toggle-off sound only if the laser had been turned on.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Items.HeldItems.Guns.Pistols
{
    class Magnum : RiggedPistol
    {
        public Magnum() : base(_itemName, _itemSpriteName)
        {
            this.Name = _itemName;
            this.NewInventoryItemType = InventoryItemType.PISTOL_MAGNUM;

            this.BulletSpawnOffset = new Vector2(65f, 4);

            this.PossibleActualAmmoType.Add(InventoryItemType.AMMO_357);
            // The .357 type is added to the allowed ammo list before it is selected as the current
            // ammo.
            this.SetAmmo(InventoryItemType.AMMO_357);

            this.StartHoldAnimation();

            // hide back arm
            this._hidesBackArm = true;
            // The origin bone and the front and back upper arm, forearm and hand bones of the rig
            // are hidden by name.
            this.hide("origin");
            this.hide("man_upperarm_front");
            this.hide("man_forearm_front");
            this.hide("man_upperarm_back");
            this.hide("man_forearm_back");
            this.hide("man_hand_front");
            this.hide("man_hand_back");
        }

        private static string _itemName = "Magnum";
        private static string _itemSpriteName = "gun_magnum";

        #region attributes

        /// <summary>
        /// Bone that the barrel, the laser pointer and the firing-arm rotation are all measured
        /// from.
        /// </summary>
        private static string _baseBoneName = "magnum_base";
        /// <summary>
        /// Offset from the base bone to the muzzle, where Fire spawns bullets and flash particles.
        /// </summary>
        private static Vector2 _barrelOffset = new Vector2(26, 12);
        /// <summary>
        /// Offset from the base bone to the point where the laser beam starts.
        /// </summary>
        private static Vector2 _laserPointerOffset = new Vector2(23, 6);

        #endregion

        #region vars

        /// <summary>
        /// True from SecondaryAttackStart until the next SecondaryAttackStop, and guards the
        /// toggle-off sound.
        /// </summary>
        private bool _laserOn = false;

        #region beam

        /// <summary>
        /// Beam end points in world space, written by SecondaryAttackUpdate and read by DrawEffect.
        /// </summary>
        private Vector2 _beamBegin = Vector2.Zero;
        private Vector2 _beamEnd = Vector2.Zero;

        #endregion

        #endregion

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
        }

        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);

            // sfx
            AudioHandler.PlayPositionalSoundFX("laser_toggle_on", playerEntity.CurGlobalCenter);
            _laserOn = true;
        }

        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.SecondaryAttackUpdate(gameTime, playerEntity);

            // get barrel position
            Vector2 barrelPos = GetGlobalBonePosition(playerEntity, _baseBoneName, _barrelOffset);

            // get laser pointer position
            Vector2 laserPointerPos = GetGlobalBonePosition(playerEntity, _baseBoneName, _laserPointerOffset);

            // firing arm rotation
            BoneTransformation boneTransform = _holdAnimationPlayer.BoneTransformations[_holdAnimationPlayer.GetBoneTransformIndex(_baseBoneName)];
            // The aim starts from the hold rotation less a quarter turn; unflipped, it also turns
            // a further half turn and subtracts the bone's rotation, while flipped it adds the
            // bone's rotation, so the bone animation tilts the beam the same way on both sides.
            float frontArmRot = playerEntity.HoldRotation;
            frontArmRot -= (float)Math.PI / 2;
            if (!playerEntity.IsFlipped)
            {
                frontArmRot -= (float)Math.PI;
                frontArmRot -= boneTransform.Rotation;
            }
            else
            {
                frontArmRot += boneTransform.Rotation;
            }

            // direction
            Vector2 dir = GeomUtils.angleRadToVector(frontArmRot);

            // find end of ray + calc screen collision marching length
            float maxRayLength = (SpaceGame.SCREEN_WIDTH / 3) * 2;
            // The ray reaches two thirds of the screen width, so a width of 1920 gives 1280 units,
            // and rayEnd stays at that full length if nothing is hit.
            Vector2 rayEnd = laserPointerPos + dir * maxRayLength;
            // The march takes 4-unit steps, so with a unit direction a 1280-unit ray allows up to
            // 320 steps.
            int maxMarchLength = (int)(GeomUtils.distance(laserPointerPos.X, laserPointerPos.Y, rayEnd.X, rayEnd.Y) / 4);

            // determine which mobs are nearby to the player (so we don't check every mob while marching through the map tiles)
            Chunk pChunk = playerEntity.CurChunk;
            // Only mobs from the player's chunk that lie within the ray length of the laser origin
            // are kept; with no chunk the list stays empty and only tiles stop the beam.
            List<LivingEntity> nearbyMobs = new List<LivingEntity>();
            if (pChunk != null)
            {
                foreach (LivingEntity lE in pChunk.NearbyMobs)
                {
                    Vector2 lEPos = lE.CurGlobalCenter;
                    if (GeomUtils.isWithin(laserPointerPos.X, laserPointerPos.Y, lEPos.X, lEPos.Y, maxRayLength))
                    {
                        nearbyMobs.Add(lE);
                    }
                }
            }

            Vector2 curPoint = new Vector2(laserPointerPos.X, laserPointerPos.Y);

            Map map = playerEntity._map;
            // Each step moves 4 units, tests the tile under the point first and then every living
            // mob in the short list, and the first hit ends the beam at that point.
            for (int i = 0; i < maxMarchLength; i++)
            {
                curPoint += dir * 4;

                // Tiles are 32 units wide, so a point at x 100 lies in tile 3.
                int curTileX = (int)Math.Floor(curPoint.X / 32f);
                int curTileY = (int)((curPoint.Y) / 32f);

                // if collidable tile, then break out
                if (!map.IsTileAllowLight(curTileX, curTileY))
                {
                    rayEnd = new Vector2(curPoint.X, curPoint.Y);
                    break;
                }

                bool breakOut = false;
                foreach (LivingEntity lE in nearbyMobs)
                {
                    // Mobs with no health are skipped, so the beam passes through them.
                    if (lE.Health <= 0) continue;

                    // check intersection
                    if (lE.IsAtPointSemiOptimized(curPoint))
                    {
                        rayEnd = curPoint;
                        breakOut = true;
                        break;
                    }
                }
                // breakOut carries a mob hit out of the inner foreach so the march stops too.
                if (breakOut) break;
            }

            // Set on every update while the secondary attack runs, so DrawEffect draws the latest
            // beam.
            DrawEffectThisFrame = true;
            _beamBegin = laserPointerPos;
            _beamEnd = rayEnd;
        }

        public override void SecondaryAttackStop(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStop(playerEntity);

            // play sfx and stop sfx loop
            if (_laserOn)
            {
                // The flag check means a stop without a prior start plays no toggle-off sound.
                _laserOn = false;
                AudioHandler.PlayPositionalSoundFX("laser_toggle_off", playerEntity.CurGlobalCenter);
            }
        }

        protected override void LoadAnimations()
        {
            // Animations
            this.AddAnimation("fire", ContentHandler.GetAnimation("Animations/Pistols/magnum/magnum_fire"));
            this.AddAnimation("hold", ContentHandler.GetAnimation("Animations/Pistols/magnum/magnum_idle"));
            this.AddAnimation("reload", ContentHandler.GetAnimation("Animations/Pistols/magnum/magnum_reload"));
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawEffect(spriteBatch, playerEntity);

            if (DrawEffectThisFrame)
            {
                // The beam uses its own batch with additive blending and the camera transform, so
                // the batch passed in must not be between Begin and End here, since XNA rejects a
                // nested Begin.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, SpaceGame.GetCamera().get_transformation());
                Graphics.DrawLaser(spriteBatch, _beamBegin, _beamEnd, Color.Red, false);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// The spawn location passed in is replaced by the barrel bone position, and the rotation
        /// is jittered uniformly within plus or minus Spread; with Spread 0.1 and a draw of 0.75
        /// the shot turns by 0.75 * 0.2 - 0.1 = 0.05.
        /// </summary>
        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // determine where bullet is supposed to be spawned
            bulletSpawnLocation = GetGlobalBonePosition(playerEntity, _baseBoneName, _barrelOffset);

            // play sfx
            AudioHandler.PlayPositionalSoundFX("gun_magnum_fire", playerEntity.CurGlobalCenter);

            // add spread
            bulletRotation += (float)(MathUtils.random.NextDouble() * (this.Spread * 2) - (this.Spread));

            // shoot
            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            // bullet particle effect and map light effect

            // convert to deg
            float degRot = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);
            // Flash direction comes from HoldRotation in degrees, plus 270 when flipped or 90
            // otherwise, so a hold rotation of 0 unflipped gives 90 degrees.
            if (playerEntity.IsFlipped)
            {
                degRot += 270;
            }
            else
            {
                degRot += 90;
            }
            float rad = (float)GeomUtils.DegreeToRadian(degRot);

            // particles

            System.Random rand = MathUtils.random;
            // The upper bound of Next is exclusive, so 3 or 4 flashes spawn.
            int particleCount = rand.Next(3, 5);
            for (int i = 0; i < particleCount; i++)
            {
                // dir with angle spread
                float variance = 35;
                // Each flash deviates up to 17.5 degrees either side; a draw of 0.2 gives 7 - 17.5
                // = -10.5 degrees.
                float radAngleSpread = (float)GeomUtils.DegreeToRadian((float)(rand.NextDouble() * variance) - (variance / 2));

                MuzzleFlashParticle mP = new MuzzleFlashParticle(bulletSpawnLocation, rad + radAngleSpread, new Vector2(.5f, .5f), 75);
                // The light call sits inside the loop, so it runs once for each flash particle.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
                mP.Color = Color.Orange;
                map.AboveLightingManualParticles.Add(mP);
            }
        }
    }
}
