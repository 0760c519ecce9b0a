/*
 * Clears every negative status effect from the entity on each call, so negative effects added
 * while this one is active are removed the next time it is applied.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_Cure : StatusEffect
    {
        public STATUS_Cure(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            AffectedLivingEntity.ClearNegativeStatusEffects();
        }
    }
}
