/*
 * A stackable fruit item; eating it runs the shared base fruit consumption first and then gives
 * the eating player a seed item.
 */
using SignsOfLife.Entities;

namespace SignsOfLife.Entities.Items.Materials
{
	internal class FruitBana : Fruit
	{
		public FruitBana() : base("fruit_bana", 0.25f)
		{
			Stackable = true;
			Name = "Bana Fruit";
			NewInventoryItemType = InventoryItemType.FRUIT_BANA;
			Description = "A spicy, curvy fruit that hits the spot.";
		}

		protected override void Consume()
		{
			base.Consume();
			// The seed item is looked up by its unique ID string each time this fruit is eaten.
			InventoryItem seed = InventoryItemHandler.GetNewInventoryItemByUniqueIDString("sol.bana_seed");
			_curPlayerEntity.GetInventory().AddItemAutoStackRandom(seed, false, true);
		}
	}
}
