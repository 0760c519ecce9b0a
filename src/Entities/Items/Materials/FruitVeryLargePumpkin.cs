/*
 * The biggest pumpkin variant on the shared pumpkin base, with the largest constructor values of
 * the pumpkins. Eating it runs the base consumption, grants a pumpkin seed stack of _numSeeds, and
 * then applies the strongest heal-over-time call.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Entities.Items.HeldItems.Misc.Seeds;

namespace SignsOfLife.Entities.Items.Materials
{
	class FruitVeryLargePumpkin : FruitPumpkinBase
	{
		public FruitVeryLargePumpkin() : 
			base("pumpkin0", "pumpkin0_destroyed", 1.0f, 3, true)
		{
			Name = "Very Large Pumpkin";
			Description = "A very large, fully grown pumpkin. You can eat it or throw it, either way it is fantastic.";
			NewInventoryItemType = InventoryItemType.FRUIT_VERY_LARGE_PUMPKIN;
		}

		protected override void Consume()
		{
			base.Consume();

			SeedPumpkin seed = new SeedPumpkin{ Amount = _numSeeds };
			_curPlayerEntity.GetInventory().AddItemAutoStackRandom(seed, false, true);

			// The fifth argument is 6 here, the top of the 3 to 6 range that the pumpkin sizes
			// use.
			_curPlayerEntity.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.HEAL_OVER_TIME, _curPlayerEntity, 15000, 6, false, false));
		}
	}
}
