/*
 * A straight-flying, gravity-free bolt that stops at terrain and calms whatever living entity it
 * hits, including its caster. The base hit handling runs first, then a CALM status effect is
 * added. Its flight and impact visuals are particle effects keyed to the projectile's position.
 */
using Microsoft.Xna.Framework;

using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Prefabs.StaticPrefabs;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class CalmMindBolt : Entities.Items.Weapons.Guns.Projectiles.MagicProjectile
    {
        public CalmMindBolt(Spell spell, Map map, float x, float y, Vector2 velocity, LivingEntity owner, LivingEntity target, int alienEnergyValue, float damageMod) : base(spell, map, x, y, velocity, owner, target, alienEnergyValue, damageMod)
        {
            HarmsPlayers = true;
            HarmsMobs = true;
            HarmsOwner = true;
            NoticesGravity = false;
            Seeking = false;
            CollidesWithGround = true;
        }

        public override void HitLivingEntity(LivingEntity lE, Vector2 collisionPoint)
        {
            base.HitLivingEntity(lE, collisionPoint);

            // The CALM effect is created for the struck entity with a duration argument of 10000.
            // It is applied to every entity hit, because the harm flags above let players, mobs
            // and the owner all be hit.
            lE.AddStatusEffect(SignsOfLife.Entities.StatusEffects.StatusEffect.GetStatusEffectByType(StatusEffectType.CALM, lE, 10000));
        }

        protected override void ExplodeFX()
        {
            ParticleHandler.TriggerManagedOnce("ParticleEffects/spell_calm_mind_impact", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING, 0, null, null, null);
        }

        protected override void HandleDurationFX()
        {
            // Called repeatedly while the bolt is alive. Reusing _pID keeps a single persistent
            // emitter that follows the bolt.
            ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/spell_calm_mind", new Vector2(X, Y), ParticleDepth.OVER_LIGHTING, 0, null, null, null);
        }
    }
}
