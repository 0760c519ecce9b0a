/*
 * Adds Intensity to the entity's shared Armored total on every call, so several armored effects
 * active at once sum rather than replace each other.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_Armored : StatusEffect
    {
        public STATUS_Armored(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {

        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
            AffectedLivingEntity.LivingEntityStatusEffects.Armored += this.Intensity;
        }
    }
}
