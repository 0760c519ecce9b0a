/*
 * A stackable fruit item that sets only its display and type data and keeps the inherited Consume,
 * so it adds no seed of its own.
 */
using SignsOfLife.Entities;

namespace SignsOfLife.Entities.Items.Materials
{
	internal class FruitPebbly : Fruit
	{
		public FruitPebbly() : base("fruit_pebbly", 0.25f)
		{
			Stackable = true;
			Name = "Pebbly Fruit";
			Description = "A small hard fruit with a tangy finish.  Not bad!";
			NewInventoryItemType = InventoryItemType.FRUIT_PEBBLY;
		}
	}
}
