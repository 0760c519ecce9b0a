/*
 * Status effect that, whenever applied, plays a screen-space replenish particle over the affected
 * entity's center, reusing one particle ID reserved at construction.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_Xenolith : StatusEffect
    {
        private int _pIDXenolith;

        public STATUS_Xenolith(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            this._pIDXenolith = ParticleHandler.GetNextParticleID();
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // The world center is converted to screen coordinates to match the SCREEN particle
            // depth, and the same reserved ID is passed on each call.
            ParticleHandler.TriggerManagedPersistent(this._pIDXenolith, "ParticleEffects/xenosource_replenish", SpaceGame.GetCamera().WorldToScreen(AffectedLivingEntity.CurGlobalCenter), ParticleDepth.SCREEN);
        }
    }
}
