/*
 * Keeps the trajectory computer going by resetting its timer to 100 on each application. No
 * display entry is added.
 */
using SignsOfLife.Entities;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_TrajectoryComputer : StatusEffect
    {
       public STATUS_TrajectoryComputer(LivingEntity affectedLivingEntity, StatusEffectType effectType,
                                        float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {

        }

        protected override void ApplyEffect(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // Assigned, so overlapping instances set the timer back to 100 instead of extending
            // it.
            AffectedLivingEntity.LivingEntityStatusEffects._trajectoryComputerTime = 100;
        }
    }
}
