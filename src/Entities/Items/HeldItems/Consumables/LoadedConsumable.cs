/*
 * Makes a consumable item that does more than the base consume: it can apply a configured status
 * effect, put a drop item into the player's inventory, and roll a chance of parasite infection.
 * Consume runs base consumption first, then these three steps in that order. All settings are
 * public properties backed by fields, so they can be set from JSON data.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Utils;
namespace SignsOfLife.Entities.Items.HeldItems.Consumables
{
    internal class LoadedConsumable : Consumable
    {
        /// <summary>
        /// NULL is the sentinel for "no effect", so Consume skips the status effect step.
        /// </summary>
        private StatusEffectType _statusEffectType = StatusEffectType.NULL;
        private float _statusEffectDuration = 1000f;
        private float _statusEffectIntensity = 1f;

        private bool _statusEffectStacks = false;

        /// <summary>
        /// At 0 the parasite roll never fires; at 1 or more it always fires, because NextDouble
        /// returns values in [0, 1).
        /// </summary>
        private float _parasiteChance = 0f;

        public LoadedConsumable()
        {
        }

        protected override void Consume()
        {
            base.Consume();
            if (StatusEffectType != StatusEffectType.NULL)
            {
                _curPlayerEntity.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType,_curPlayerEntity,StatusEffectDuration,StatusEffectIntensity,StatusEffectStacks));
            }

            // The drop is added only if the UUID resolves to a real item type and an item can be
            // built from it; otherwise it is silently skipped.
            if (ConsumeDropItemType != null)
            {
                var type = InventoryItemHandler.GetNewInventoryItemTypeByUUID(ConsumeDropItemType);
                if (type != InventoryItemType.NoItem)
                {
                    var itemDrop = InventoryItemHandler.GetNewItemByItemType(type);
                    if (itemDrop != null)
                    {
                        _curPlayerEntity.GetInventory().AddItemAutoStackRandom(itemDrop);
                    }
                }
            }
            // A stomach implant blocks infection. Example: ParasiteChance 0.25 infects when the
            // roll is below 0.25, about one consume in four.
            if (_curPlayerEntity.Equipment.StomachImplant == null && ParasiteChance > 0 && MathUtils.random.NextDouble() < ParasiteChance)
            {
                bool isAlreadyInfested = false;
                // Any existing parasite phase counts as infested, so a new roll cannot restart or
                // stack a second infection.
                foreach (var statusEffect in _curPlayerEntity._statusEffects)
                {
                    if (statusEffect.EffectType == StatusEffectType.PARASITE_PHASE_ONE || statusEffect.EffectType == StatusEffectType.PARASITE_PHASE_TWO || statusEffect.EffectType == StatusEffectType.PARASITE_PHASE_THREE)
                    {
                        isAlreadyInfested = true;
                        break;
                    }
                }
                if (isAlreadyInfested == false)
                {
                    float intensityScale = 600f;
                    // Starts at phase one with duration 600000 and intensity 1/600, about 0.00167.
                    var Pdata = StatusEffect.GetStatusEffectByType(StatusEffectType.PARASITE_PHASE_ONE, _curPlayerEntity, 600000f, 1f/intensityScale);
                    _curPlayerEntity.AddStatusEffect(Pdata);
                }
            }
        }

        /// <summary>
        /// Writes and reads the enum by its name instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public StatusEffectType StatusEffectType { get => _statusEffectType; set => _statusEffectType = value; }
        public float StatusEffectDuration { get => _statusEffectDuration; set => _statusEffectDuration = value; }
        public float StatusEffectIntensity { get => _statusEffectIntensity; set => _statusEffectIntensity = value; }
        public bool StatusEffectStacks { get => _statusEffectStacks; set => _statusEffectStacks = value; }
        public float ParasiteChance { get => _parasiteChance; set => _parasiteChance = value; }
    }
}
