/*
 * Defines four SMG variants that differ in item type, accepted ammunition, muzzle offset, sound
 * and drawing. ClobbSMG and MicroSMG pass an animation texture name to SMG and draw one sprite at
 * the transform of their smg bone. CombatSMG and Lanchester pass null, hide the arm and hand
 * bones, and draw the whole skeletal animation. Each Fire override plays a sound and adds one
 * projectile with a random spread. It then scatters three or four orange muzzle-flash particles
 * around the barrel direction, calling the map's dynamic light once per particle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Demina;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Audio;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.HeldItems.Guns
{
    /// <summary>
    /// Takes .45 ACP rounds only and draws a single sprite at the smg bone.
    /// </summary>
    class ClobbSMG : SMG
    {
        static String _name = "Clobb";
        static String _gunItemTextureName = "gun_clobb";
        static String _gunAnimationTextureName = "smg_clobb";

        public ClobbSMG()
            : base(_name, _gunItemTextureName, _gunAnimationTextureName)
        {
            BulletSpawnOffset = new Vector2(62, 0);
            ReloadSpeed = 1f;

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_45ACP);

            SetAmmo(InventoryItemType.AMMO_45ACP);

            NewInventoryItemType = InventoryItemType.SMG_CLOBB;

            // Set after the SMG constructor has run; CalculateHeldItemPositions reads it on every
            // call to find the bone.
            _gunBoneName = "smg";
        }

        protected override void LoadAnimations()
        {
            AddAnimation("fire", ContentHandler.GetAnimation("Animations/SMGs/clobb/smg_clobb_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/SMGs/clobb/smg_clobb_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Animations/SMGs/clobb/smg_clobb_reload"));
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            // The index is resolved against the hold animation's bones, and the stored transform
            // gives DrawHeldItem its position and rotation.
            int boneTransformIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);

            _gunTranformation = holdAnimationPlayer.BoneTransformations[boneTransformIndex];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Draws only the gun sprite, positioned and rotated by the bone transform, pivoting on
            // the region's origin, at scale 1.
            spriteBatch.Draw(_gunTexture, new Vector2(_gunTranformation.Position.X, _gunTranformation.Position.Y),
                _gunTextureBounds.Location, Color.White, _gunTranformation.Rotation, _gunTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            AudioHandler.PlayPositionalSoundFX("Gunshot9mm", playerEntity.CurGlobalCenter, 0f);

            // NextDouble is in [0, 1), so the offset is uniform in [-Spread, Spread). With Spread
            // 0.05, an aim of 1.0 rad becomes anything from 0.95 up to just under 1.05.
            bulletRotation += (float)(MathUtils.random.NextDouble() * Spread * 2 - Spread);

            // One projectile per shot, of the selected ammo type, with GunDamageModifier passed
            // along.
            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            // Flashes are aimed from the hold rotation plus a quarter turn that depends on facing.
            // A HoldRotation of 0 gives 90 degrees (pi/2) when not flipped and 270 degrees (3pi/2)
            // when flipped.
            float flashRotation = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);

            if (playerEntity.IsFlipped)
                flashRotation += 270;
            else
                flashRotation += 90;

            flashRotation = (float)GeomUtils.DegreeToRadian(flashRotation);

            // Next's upper bound is exclusive, so each shot makes 3 or 4 flashes.
            int numFlashes = MathUtils.random.Next(3, 5);

            for (int i = 0; i < numFlashes; i++)
            {
                float flashSpread = 35f;
                // Each flash is turned by a uniform offset in [-17.5, 17.5) degrees, converted to
                // radians, around the shared flash direction.
                float flashOffset = (float)GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * flashSpread) - flashSpread / 2f);

                MuzzleFlashParticle particle = new MuzzleFlashParticle(bulletSpawnLocation, flashRotation + flashOffset, new Vector2(0.5f, 0.5f), 75);

                // This call sits inside the loop, so it runs once per flash, 3 or 4 times per
                // shot, always at the same point and radius.
                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5f);

                particle.Color = Color.Orange;

                map.AboveLightingManualParticles.Add(particle);
            }
        }
    }

    /// <summary>
    /// Accepts four ammo types (plain, high-velocity and ricochet 9mm, and crawler darts) and draws
    /// the full animation rather than a sprite.
    /// </summary>
    class CombatSMG : SMG
    {
        static String _name = "Combat SMG";
        static String _gunItemTextureName = "smg_combat";

        public CombatSMG()
            : base(_name, _gunItemTextureName, null)
        {
            // This class passes null as the animation texture name and has no
            // CalculateHeldItemPositions of its own, so the SMG version reads this bone name.
            _gunBoneName = "combat_smg_base";

            BulletSpawnOffset = new Vector2(63, 3);
            ReloadSpeed = 1f;

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM);
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_HIGHVELOCITY);
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_RICOCHET);
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_CRAWLER_DART);

            // SetAmmo is given plain 9mm, the first of the four listed types.
            SetAmmo(InventoryItemType.AMMO_9MM);

            NewInventoryItemType = InventoryItemType.SMG_COMBAT;

            _hidesBackArm = true;

            // Hides the origin bone and the six man_ arm and hand bones, the same seven names
            // PumpShotgun hides.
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
            AddAnimation("fire", ContentHandler.GetAnimation("Animations/SMGs/combat/combat_smg_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/SMGs/combat/combat_smg_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Animations/SMGs/combat/combat_smg_reload"));
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            // Draws the entire skeletal animation at a zero offset, so placement comes from the
            // animation player's own transforms.
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // Same firing sequence as ClobbSMG, with its own sound name.
            AudioHandler.PlayPositionalSoundFX("combat_smg_fire", playerEntity.CurGlobalCenter, 0f);

            bulletRotation += (float)(MathUtils.random.NextDouble() * Spread * 2 - Spread);

            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            float flashRotation = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);

            if (playerEntity.IsFlipped)
                flashRotation += 270;
            else
                flashRotation += 90;

            flashRotation = (float)GeomUtils.DegreeToRadian(flashRotation);

            int numFlashes = MathUtils.random.Next(3, 5);

            for (int i = 0; i < numFlashes; i++)
            {
                float flashSpread = 35f;
                float flashOffset = (float)GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * flashSpread) - flashSpread / 2f);

                MuzzleFlashParticle particle = new MuzzleFlashParticle(bulletSpawnLocation, flashRotation + flashOffset, new Vector2(0.5f, 0.5f), 75);

                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5f);

                particle.Color = Color.Orange;

                map.AboveLightingManualParticles.Add(particle);
            }
        }
    }

    /// <summary>
    /// A .45 ACP-only variant, drawn through the animation player like CombatSMG, with the muzzle
    /// furthest out at x 70.
    /// </summary>
    class Lanchester : SMG
    {
        static String _name = "Lanchester";
        static String _gunItemTextureName = "smg_lanchester";

        public Lanchester()
            : base(_name, _gunItemTextureName, null)
        {
            _gunBoneName = "lanchester_base";

            BulletSpawnOffset = new Vector2(70, 3);
            ReloadSpeed = 1f;

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_45ACP);

            SetAmmo(InventoryItemType.AMMO_45ACP);

            NewInventoryItemType = InventoryItemType.LANCHESTER;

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
            AddAnimation("fire", ContentHandler.GetAnimation("Animations/SMGs/lanchester/lanchester_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/SMGs/lanchester/lanchester_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Animations/SMGs/lanchester/lanchester_reload"));
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            _holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // Matches the other SMGs apart from the sound: one spread-offset projectile, then 3 or
            // 4 flashes with one light call each.
            AudioHandler.PlayPositionalSoundFX("lanchester_fire", playerEntity.CurGlobalCenter, 0f);

            bulletRotation += (float)(MathUtils.random.NextDouble() * Spread * 2 - Spread);

            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            float flashRotation = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);

            if (playerEntity.IsFlipped)
                flashRotation += 270;
            else
                flashRotation += 90;

            flashRotation = (float)GeomUtils.DegreeToRadian(flashRotation);

            int numFlashes = MathUtils.random.Next(3, 5);

            for (int i = 0; i < numFlashes; i++)
            {
                float flashSpread = 35f;
                float flashOffset = (float)GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * flashSpread) - flashSpread / 2f);

                MuzzleFlashParticle particle = new MuzzleFlashParticle(bulletSpawnLocation, flashRotation + flashOffset, new Vector2(0.5f, 0.5f), 75);

                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5f);

                particle.Color = Color.Orange;

                map.AboveLightingManualParticles.Add(particle);
            }
        }
    }

    /// <summary>
    /// Drawn as a sprite like ClobbSMG but takes CombatSMG's four ammo types, and has the shortest
    /// muzzle offset, 45.
    /// </summary>
    class MicroSMG : SMG
    {
        static String _name = "Micro SMG";
        static String _gunItemTextureName = "smg_micro";
        static String _gunAnimationTextureName = "smg_micro";

        public MicroSMG()
            : base(_name, _gunItemTextureName, _gunAnimationTextureName)
        {
            BulletSpawnOffset = new Vector2(45, 0);
            ReloadSpeed = 1f;

            PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM);
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_HIGHVELOCITY);
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_9MM_RICOCHET);
            PossibleActualAmmoType.Add(InventoryItemType.AMMO_CRAWLER_DART);

            SetAmmo(InventoryItemType.AMMO_9MM);

            NewInventoryItemType = InventoryItemType.SMG_MICRO;

            // Assigned after the SMG constructor; CalculateHeldItemPositions looks this bone up.
            _gunBoneName = "smg";
        }

        protected override void LoadAnimations()
        {
            AddAnimation("fire", ContentHandler.GetAnimation("Animations/SMGs/micro/smg_micro_fire"));
            AddAnimation("hold", ContentHandler.GetAnimation("Animations/SMGs/micro/smg_micro_idle"));
            AddAnimation("reload", ContentHandler.GetAnimation("Animations/SMGs/micro/smg_micro_reload"));
        }

        protected override void CalculateHeldItemPositions(AnimationPlayer holdAnimationPlayer)
        {
            int boneTransformIndex = holdAnimationPlayer.GetBoneTransformIndex(_gunBoneName);

            _gunTranformation = holdAnimationPlayer.BoneTransformations[boneTransformIndex];
        }

        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
            HandlingSpeed = 2f;

            spriteBatch.Draw(_gunTexture, new Vector2(_gunTranformation.Position.X, _gunTranformation.Position.Y),
                _gunTextureBounds.Location, Color.White, _gunTranformation.Rotation, _gunTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0);
        }

        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            // Uses the same sound name as ClobbSMG; the remaining steps match the other three Fire
            // overrides.
            AudioHandler.PlayPositionalSoundFX("Gunshot9mm", playerEntity.CurGlobalCenter, 0f);

            bulletRotation += (float)(MathUtils.random.NextDouble() * Spread * 2 - Spread);

            AddProjectileToWorld(_curAmmoType, map, bulletSpawnLocation, bulletRotation, playerEntity, GunDamageModifier);

            float flashRotation = (float)GeomUtils.RadianToDegree(playerEntity.HoldRotation);

            if (playerEntity.IsFlipped)
                flashRotation += 270;
            else
                flashRotation += 90;

            flashRotation = (float)GeomUtils.DegreeToRadian(flashRotation);

            int numFlashes = MathUtils.random.Next(3, 5);

            for (int i = 0; i < numFlashes; i++)
            {
                float flashSpread = 35f;
                float flashOffset = (float)GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * flashSpread) - flashSpread / 2f);

                MuzzleFlashParticle particle = new MuzzleFlashParticle(bulletSpawnLocation, flashRotation + flashOffset, new Vector2(0.5f, 0.5f), 75);

                map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5f);

                particle.Color = Color.Orange;

                map.AboveLightingManualParticles.Add(particle);
            }
        }
    }
}
