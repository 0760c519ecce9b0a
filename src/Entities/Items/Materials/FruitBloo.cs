/*
 * A stackable fruit item that, once eaten, runs the base fruit consumption and then adds a seed
 * item, looked up by unique ID string, to the current player's inventory.
 */
using SignsOfLife.Entities;

namespace SignsOfLife.Entities.Items.Materials
{
	internal class FruitBloo : Fruit
	{
		public FruitBloo() : base("fruit_bloo", 0.2f)
		{
			Stackable = true;
			Name = "Blue Fruit";
			NewInventoryItemType = InventoryItemType.FRUIT_BLOO;
			Description = "A blue fruit that is filled with electrolytes and carries an electrical charge.  Grants a surge of energy regeneration when consumed.";
		}

		protected override void Consume()
		{
			base.Consume();
			InventoryItem seed = InventoryItemHandler.GetNewInventoryItemByUniqueIDString("sol.bloo_seed");
			_curPlayerEntity.GetInventory().AddItemAutoStackRandom(seed, false, true);
		}
	}
}
