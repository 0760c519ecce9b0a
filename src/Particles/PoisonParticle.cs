using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.StatusEffects;

namespace SignsOfLife.Particles
{
    /// <summary>
    /// A puff of duglette poison from a broken poison pot: whoever it touches is poisoned.
    /// </summary>
    internal class PoisonParticle : CollisionParticle
    {
        public PoisonParticle(Entity owner, Vector2 position, Vector2 velocity, int lifeTime)
            : base(owner, position, velocity, "smoke_test", lifeTime)
        {
            _dieOnHit = true;
            AffectedByGravity = false;
        }

        public override void HitLivingEntity(LivingEntity livingEntity)
        {
            base.HitLivingEntity(livingEntity);
            IsDead = true;
            livingEntity.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.DUGLETTE_POISON, livingEntity, 5000f, 2f, false));
        }
    }
}
