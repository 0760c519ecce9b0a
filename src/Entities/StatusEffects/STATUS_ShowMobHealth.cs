/*
 * Turns on the mob health HUD by resetting its timer to 100 on each application.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ShowMobHealth : StatusEffect
    {
        public STATUS_ShowMobHealth(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration,
            float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Assigned rather than added, so overlapping instances never push the timer above 100
            // from here.
            AffectedLivingEntity.LivingEntityStatusEffects._hudMobHealthTime = 100;
        }
    }
}
