/*
 * A gravity-free bolt that speeds up from its launch speed to a fixed cap, and hits players, mobs
 * and its owner for a fixed damage range. The constructor records the launch speed and overrides
 * the damage bounds. Each Update runs the base logic, then raises the speed and rescales the
 * velocity to it, keeping the current heading.
 */
using System;

using Microsoft.Xna.Framework;

using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Audio;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class EnergyBolt : Entities.Items.Weapons.Guns.Projectiles.MagicProjectile
    {
        /// <summary>
        /// Static, so all energy bolts share a single speed cap.
        /// </summary>
        private static float MaxSpeed = 24;

        /// <summary>
        /// Tracked apart from Velocity so that acceleration builds on the bolt's own running speed.
        /// </summary>
        private float CurSpeed;
        public EnergyBolt(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner, LivingEntity target, int alienEnergyValue, float damageMod) : base(spell, map, x, y, velocity, owner, target, alienEnergyValue, damageMod)
        {
            this.CurSpeed = velocity.Length();
            HarmsPlayers = true;
            HarmsMobs = true;
            HarmsOwner = true;
            NoticesGravity = false;
            Seeking = false;
            CollidesWithGround = true;

            // Fixed damage bounds set after the base constructor, so they override whatever the
            // base assigned.
            MinDamage = 40;
            MaxDamage = 45;
        }

        public override void Update(Map map, Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(map, gameTime);

            // Acceleration is 20 units per second. A bolt launched at 15 reaches the cap of 24
            // after 0.45 s, since 15 + 0.45 × 20 = 24.
            CurSpeed = CurSpeed + (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000f) * 20;
            if (CurSpeed > MaxSpeed)
            {
                CurSpeed = MaxSpeed;
            }
            // Only the direction of the current velocity is kept. Its length is replaced by
            // CurSpeed, so any speed the base update changed is overwritten.
            Vector2 normVel = Vector2.Normalize(Velocity);
            this.Velocity = normVel * CurSpeed;
        }

        protected override void ExplodeFX()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/spell_energy_bolt_impact", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING, 0, null, null, null);
            // The impact both emits particles and plays a positional sound at the bolt's position.
            AudioHandler.PlayPositionalSoundFX("energyBolt_spell_impact", Pos, 0);
        }

        protected override void HandleDurationFX()
        {
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spell_energy_bolt", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING, 0, null, null, null);
        }
    }
}
