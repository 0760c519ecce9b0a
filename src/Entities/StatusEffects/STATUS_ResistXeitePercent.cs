/*
 * Raises the entity's xenite resist percentage by Intensity from ApplyResists. ApplyEffect adds
 * nothing beyond the base class, so this effect puts nothing on the display list.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ResistXeitePercent : StatusEffect
    {
        public STATUS_ResistXeitePercent(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                         float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        public override void ApplyResists(GameTime gameTime)
        {
            base.ApplyResists(gameTime);

            // Summed with any other xenite resist source on the entity.
            AffectedLivingEntity.LivingEntityStatusEffects.XeniteResistPercent += Intensity;
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);
        }
    }
}
