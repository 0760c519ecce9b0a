/*
 * A stackable fruit item; eating it runs the shared base consumption first and then places a seed
 * item, fetched by unique ID string, into the eating player's inventory.
 */
using SignsOfLife.Entities;

namespace SignsOfLife.Entities.Items.Materials
{
	internal class FruitJuicy : Fruit
	{
		public FruitJuicy() : base("fruit_juicy", 0.25f)
		{
			Stackable = true;
			Name = "Juicy Fruit";
			Description = "Delicious sweet fruit that is slightly squishy to the touch.";
			NewInventoryItemType = InventoryItemType.FRUIT_JUICY;
		}

		protected override void Consume()
		{
			base.Consume();
			InventoryItem seed = InventoryItemHandler.GetNewInventoryItemByUniqueIDString("sol.juicy_seed");
			_curPlayerEntity.GetInventory().AddItemAutoStackRandom(seed, false, true);
		}
	}
}
