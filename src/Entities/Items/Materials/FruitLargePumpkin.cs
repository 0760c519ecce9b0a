/*
 * A pumpkin variant built on the shared pumpkin base with its own sprite names and constructor
 * values. Eating it runs the base consumption, gives the player a pumpkin seed stack sized by
 * _numSeeds, and then applies a heal-over-time status effect.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Entities.Items.HeldItems.Misc.Seeds;

namespace SignsOfLife.Entities.Items.Materials
{
	class FruitLargePumpkin : FruitPumpkinBase
	{
		public FruitLargePumpkin() :
			base("pumpkin1", "pumpkin1_destroyed", 0.8f, 2, true)
		{
			Name = "Large Pumpkin";
			NewInventoryItemType = InventoryItemType.FRUIT_LARGE_PUMPKIN;
			Description = "A large, fully grown pumpkin. You can eat it or throw it, either way it is fantastic.";
		}

		protected override void Consume()
		{
			base.Consume();

			SeedPumpkin seed = new SeedPumpkin{ Amount = _numSeeds };
			_curPlayerEntity.GetInventory().AddItemAutoStackRandom(seed, false, true);

			// The fifth argument here is 5, which sits between the medium pumpkins' 4 and the very
			// large pumpkin's 6.
			_curPlayerEntity.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.HEAL_OVER_TIME, _curPlayerEntity, 15000, 5, false, false));
		}
	}
}
