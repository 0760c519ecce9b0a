/*
 * Bitter Jelly is an edible stackable consumable. On top of the base Consumable eating behaviour,
 * it gives the eater a bleed-resistance effect and a reduced-health-regen effect, both with the
 * same duration. It then restores 20 health, capped at the player's maximum.
 */
using Microsoft.Xna.Framework;

using SignsOfLife.Entities.StatusEffects;

namespace SignsOfLife.Entities.Items.HeldItems.Consumables
{
    class ConsumableBitterJelly : Consumable
    {
        public ConsumableBitterJelly() : base("food_bitter_jelly", 0.25f)
        {
            Name = "Bitter Jelly";
            Category = "Consumable";
            Stackable = true;
            Description = "A bitter jelly.";

            NewInventoryItemType = InventoryItemType.BITTER_JELLY;
            _consumeAction = ConsumeAction.EAT;
        }

        protected override void Consume()
        {
            base.Consume();
            // 5 * 60 * 1000 evaluates to 300000, and both effects get this same duration.
            _curPlayerEntity.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.RESIST_BLEED, _curPlayerEntity, 5 * 60 * 1000, 0.65f));
            _curPlayerEntity.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.REDUCE_HEALTH_REGEN, _curPlayerEntity, 5 * 60 * 1000, -1));
            _curPlayerEntity.Health += 20;
            // The heal is applied first and clamped afterwards: with Health 90 and MaxHealth 100,
            // Health becomes 110 and is then set back to 100.
            if (_curPlayerEntity.Health > _curPlayerEntity.MaxHealth)
            {
                _curPlayerEntity.Health = _curPlayerEntity.MaxHealth;
            }
        }
    }
}
