/*
 * The smallest pumpkin variant on the shared pumpkin base. Eating it runs the base consumption,
 * adds a pumpkin seed stack sized by _numSeeds, and applies heal over time with the lowest fifth
 * argument used by the pumpkins.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Entities.Items.HeldItems.Misc.Seeds;

namespace SignsOfLife.Entities.Items.Materials
{
	class FruitSmallPumpkin : FruitPumpkinBase
	{
		public FruitSmallPumpkin() : 
			base("pumpkin4", "pumpkin4_destroyed", 0.25f, 1, false)
		{
			Name = "Small Pumpkin";
			Description = "A small, fully grown pumpkin. You can eat it or throw it, either way it is fantastic.";
			NewInventoryItemType = InventoryItemType.FRUIT_SMALL_PUMPKIN;
		}

		protected override void Consume()
		{
			base.Consume();

			SeedPumpkin seed = new SeedPumpkin{ Amount = _numSeeds };
			_curPlayerEntity.GetInventory().AddItemAutoStackRandom(seed, false, true);

			// The fifth argument is 3, the lowest value among the pumpkins, which go 3, 4, 5 and 6
			// from small to very large.
			_curPlayerEntity.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.HEAL_OVER_TIME, _curPlayerEntity, 15000, 3, false, false));
		}
	}
}
