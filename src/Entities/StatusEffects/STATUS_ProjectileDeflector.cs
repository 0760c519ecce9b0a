/*
 * Keeps the projectile repulsor going by setting its timer to 100 on every application. It also
 * adds the PROJECTILE_REPULSOR display entry.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_ProjectileDeflector : StatusEffect
    {
        public STATUS_ProjectileDeflector(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                          float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
            {
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(StatusEffectType.PROJECTILE_REPULSOR);
            }

            // Assigned rather than added, so each application sets the timer back to 100 instead
            // of growing it.
            AffectedLivingEntity.LivingEntityStatusEffects._projectileRepulsorTime = 100;
        }
    }
}
