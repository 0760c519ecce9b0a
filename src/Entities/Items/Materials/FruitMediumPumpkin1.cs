/*
 * One of two medium pumpkin variants; it matches FruitMediumPumpkin0 except for its sprite names
 * and inventory type. Consuming it runs the base behaviour, grants _numSeeds pumpkin seeds in one
 * stack, and then starts a heal-over-time effect.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Entities.Items.HeldItems.Misc.Seeds;

namespace SignsOfLife.Entities.Items.Materials
{
	class FruitMediumPumpkin1 : FruitPumpkinBase
	{
		public FruitMediumPumpkin1() : 
			base("pumpkin3", "pumpkin3_destroyed", 0.5f, 1, false)
		{
			Name = "Medium Pumpkin";
			Description = "A medium, fully grown pumpkin. You can eat it or throw it, either way it is fantastic.";
			NewInventoryItemType = InventoryItemType.FRUIT_MEDIUM_PUMPKIN1;
		}

		protected override void Consume()
		{
			base.Consume();

			SeedPumpkin seed = new SeedPumpkin{ Amount = _numSeeds };
			_curPlayerEntity.GetInventory().AddItemAutoStackRandom(seed, false, true);

			// The heal effect arguments are identical to FruitMediumPumpkin0, so the two medium
			// variants play the same and only look different.
			_curPlayerEntity.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.HEAL_OVER_TIME, _curPlayerEntity, 15000, 4, false, false));
		}
	}
}
