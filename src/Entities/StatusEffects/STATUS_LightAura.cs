/*
 * Turns on the entity's LightAura flag, lists the type for display, and triggers the persistent
 * glow particle at the entity's current centre on every call. It uses one particle ID reserved per
 * instance.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_LightAura : StatusEffect
    {
        public STATUS_LightAura(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false) : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            _pIDLightAura = _pIDLightAura = ParticleHandler.GetNextParticleID();
        }

        int _pIDLightAura;
        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            // The flag is only ever set to true here; nothing in this class sets it back to false.
            AffectedLivingEntity.LivingEntityStatusEffects.LightAura = true;
            if (!AffectedLivingEntity.DisplayingStatusEffectTypes.Contains(EffectType))
                AffectedLivingEntity.DisplayingStatusEffectTypes.Add(EffectType);
            
            ParticleHandler.TriggerManagedPersistent(_pIDLightAura, "ParticleEffects/status_gleaming_syrup", AffectedLivingEntity.CurGlobalCenter, ParticleDepth.OVER_LIGHTING, 0f, null, null, null);
        }
    }
}
