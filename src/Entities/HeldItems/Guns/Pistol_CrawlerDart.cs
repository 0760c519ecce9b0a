/*
 * Defines a dart pistol that, when the crawler-spine ammo is active, launches two CrawlerDart
 * projectiles in a fork and sprays a trail of sticky, color-fading particles along each dart.
 * Other pistols draw a single gun sprite; this one draws its whole hold animation and hides the
 * player's arm, hand and origin bones. The constructor fixes the bone name, spawn offset, reload
 * speed and the single accepted ammo type. AllowAttack locks out firing during the fire and reload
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
    class Pistol_CrawlerDart : Pistol
    {
        static String _name = "Chitinous Dart Pistol";
        static String _gunItemTextureName = "crawler_pistol";
        static String _gunAnimationTextureName = "crawler_pistol_base";
        /// <summary>
        /// Color and scale endpoints shared by every spit particle this gun spawns. Each particle
        /// lerps from the start values toward the end values.
        /// </summary>
        Color _spitStartColor = new Color(1, 0.5f, 1);
        Color _spitEndColor = new Color(0.35f, 0, 0.75f);
        Vector2 _spitStartScale = new Vector2(0.07f, 0.07f);
        Vector2 _spitEndScale = new Vector2(0.05f, 0.05f);

        /// <summary>
        /// Unlike the other pistols, passes a fourth content path to the base constructor.
        /// </summary>
        public Pistol_CrawlerDart() : base(_name, _gunItemTextureName, _gunAnimationTextureName,
                                "SweetItems/CrawlerPistol/crawlerPistolDict")
        {
            // Assigned after the base constructor has run. CalculateHeldItemPositions looks this
            // name up in the hold animation, so it must match a bone in the crawler pistol
            // animations.
            _gunBoneName = "crawler_pistol_base";

            BulletSpawnOffset = new Vector2(45, -10);

            ReloadSpeed = 1;

            PossibleActualAmmoType.Add(InventoryItemType.CRAWLER_SPINE);


            SetAmmo(InventoryItemType.CRAWLER_SPINE);               // set active ammo type

            NewInventoryItemType = InventoryItemType.CRAWLER_DART_PISTOL;

            // Hides the listed player bones and flags the back arm hidden while this gun is held;
            // DrawHeldItem draws the gun's own animation instead.
            _hidesBackArm = true;
            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
        }

        protected override void LoadAnimations()
        {
            // Only fire, hold and reload are registered; this gun has no whip or charge animation
            // keys.
            AddAnimation("fire", ContentHandler.GetAnimation("SweetItems/CrawlerPistol/crawler_pistol_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("SweetItems/CrawlerPistol/crawler_pistol_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("SweetItems/CrawlerPistol/crawler_pistol_reload"));
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            var bone = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);
            _gunTranformation = holdAnimationPlayer.BoneTransformations[bone];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Draws the full hold animation in white with no offset. The cached _gunTranformation
            // is not read by this method.
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // Reuses the 9mm gunshot sound, and plays it before the ammo check, so it sounds even
            // when nothing is spawned.
            AudioHandler.PlayPositionalSoundFX("Gunshot9mm", playerEntity.CurGlobalCenter);

            bulletRotation += (float)(MathUtils.random.NextDouble() * Spread * 2 - Spread);        // add a slight randomization to the bullets rotation

            // With any other active ammo type no dart or particle is created.
            if (_curAmmoType == InventoryItemType.CRAWLER_SPINE)
            {
                // The first dart flies at the jittered angle shifted back a quarter turn (π/2);
                // the particle direction vectors below use the same shifted angle.
                EntityHandler.AddBottomProjectile(map, new CrawlerDart(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation - MathUtils.PiOver2, playerEntity, GunDamageModifier));

                // The second dart is fanned 30° from the first. Facing is read from
                // _curPlayerEntity, not the playerEntity argument: facing left adds 30°, facing
                // right subtracts it. For example, a shifted angle of 0 while facing right gives
                // about −0.524 radians.
                var other_rot = bulletRotation - MathUtils.PiOver2 + MathHelper.ToRadians(30);

                if (!_curPlayerEntity.FacingLeft)
                    other_rot = bulletRotation - MathUtils.PiOver2 - MathHelper.ToRadians(30);

                EntityHandler.AddBottomProjectile(map, new CrawlerDart(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, other_rot, playerEntity, GunDamageModifier));

                var vector = GeomUtils.angleRadToVector(bulletRotation - MathUtils.PiOver2);
                var vector_other = GeomUtils.angleRadToVector(other_rot);

                // Ten particles per dart, each with a speed multiplier uniform in [5, 10). The
                // start scale is a random 0–1 fraction of _spitStartScale; for example, NextDouble
                // 0.4 gives 0.028.
                var amnt = 10;
                for (int i = 0; i < amnt; i++)
                {
                    var dir = vector * (float)((MathUtils.random.NextDouble() * 5) + 5);
                    // Each particle is built with this gun, the "smoke_test" texture name and a
                    // life value of 3000. It fades alpha from 1 to 0, lerps color with multiplier
                    // 5, and is flagged to stick to players and mobs.
                    var ed = new CollisionParticle(this, bulletSpawnLocation, dir, "smoke_test", 3000);
                    ed.DoLerpScale = true;
                    ed.StartScale = _spitStartScale * (float)MathUtils.random.NextDouble();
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
                    // Added to the holder's own map below lighting rather than to the map
                    // argument.
                    playerEntity._map.BelowLightingManualParticles.Add(ed);
                }
                amnt = 10;
                // Repeats the first trail exactly, but along the second dart's direction.
                for (int i = 0; i < amnt; i++)
                {
                    var dir = vector_other * (float)((MathUtils.random.NextDouble() * 5) + 5);
                    var ed = new CollisionParticle(this, bulletSpawnLocation, dir, "smoke_test", 3000);
                    ed.DoLerpScale = true;
                    ed.StartScale = _spitStartScale * (float)MathUtils.random.NextDouble();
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
                    playerEntity._map.BelowLightingManualParticles.Add(ed);
                }
            }
        }
        protected override Boolean AllowAttack(PlayerEntity playerEntity)
        {
            // Blocks shots while the fire or reload animation is current; otherwise the base class
            // decides.
            if (_holdAnimationPlayer.CurrentAnimation == "fire" || _holdAnimationPlayer.CurrentAnimation == "reload")
                return false;
            return base.AllowAttack(playerEntity);
        }
    }
}
