/*
 * A small stackable fruit that, once eaten, runs the base fruit consumption and then adds a
 * pumpkin seed to the player's inventory.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.HeldItems.Misc.Seeds;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Materials
{
	internal class FruitPumpkinBerry : Fruit
	{
		public FruitPumpkinBerry() : base("berry_pumpkin", 0.2f)
		{
			Stackable = true;
			Name = "Pumpkin Berry";
			NewInventoryItemType = InventoryItemType.FRUIT_PUMPKIN_BERRY;
			Description = "A delicious berry that looks suspiciously like an adorable little pumpkin. While it looks like a larval pumpkin, it is actually fully grown.";
		}

		protected override void Consume()
		{
			base.Consume();
			// Unlike the pumpkin classes, this sets no Amount, so the seed keeps SeedPumpkin's
			// default amount and no heal effect is added here.
			_curPlayerEntity.GetInventory().AddItemAutoStackRandom(new SeedPumpkin(), false, true);
		}
	}
}
