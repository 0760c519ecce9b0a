/*
 * Status effect that, whenever applied, sets the HUD energy pulse timer to 2000 ms and plays a
 * screen-space receive particle over the entity's center.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using SignsOfLife.UI;

namespace SignsOfLife.Entities.StatusEffects
{
    class STATUS_XenoidImportant : StatusEffect
    {
        private int _pIDPlayerReceive;

        public STATUS_XenoidImportant(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks, bool fromArmor = false)
            : base(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor)
        {
            // Reserved once so every ApplyEffect call triggers the same managed particle ID.
            this._pIDPlayerReceive = ParticleHandler.GetNextParticleID();
        }

        protected override void ApplyEffect(GameTime gameTime)
        {
            base.ApplyEffect(gameTime);

            NewHUD.PulsingEnergyTimeMS = 2000;

            // Converted to screen coordinates because the particle is placed at SCREEN depth.
            Vector2 screenEntityPos = SpaceGame.GetCamera().WorldToScreen(AffectedLivingEntity.CurGlobalCenter);
            ParticleHandler.TriggerManagedPersistent(this._pIDPlayerReceive, "ParticleEffects/xenoid_spellAltar_spellReceive", screenEntityPos, ParticleDepth.SCREEN);
        }
    }
}
