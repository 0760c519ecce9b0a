/*
 * A harmless, bouncing light flare that falls at a 0.2 gravity scale and has a LifeTime of 30000.
 * Each time HandleDurationFX runs, it draws the lumen particle effect under its own particle ID
 * and lights a dynamic radius of 14 around its position.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class XeniteFlare : MagicProjectile
    {
        public XeniteFlare(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner, LivingEntity target, int alienEnergyValue, float damageMod)
            : base(spell, map, x, y, velocity, owner, target, alienEnergyValue, damageMod)
        {
            HarmsPlayers = false;
            HarmsMobs= false;
            HarmsOwner= false;

            NoticesGravity = true;
            Seeking = false;
            CollidesWithGround = true;
            _gravityScale = 0.2f;
            Bounces = true;

            // A fresh ID keeps this flare's persistent effect apart from the effects of other
            // projectiles.
            _pID = ParticleHandler.GetNextParticleID();

            LifeTime = 30000;
        }

        protected override void HandleDurationFX()
        {
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spell_lumen", 
                new Vector2(X, Y), ParticleDepth.OVER_LIGHTING);
            _map.NaiveLightRadiusDynamic(new Vector2(X, Y), 14);
        }
    }
}
