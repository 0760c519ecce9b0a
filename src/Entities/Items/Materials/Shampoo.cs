/*
 * A plain stackable inventory item in the cleaning product category, with no consume or ammo
 * behaviour; its texture bounds are looked up by name when it is constructed.
 */
using SignsOfLife.Entities;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Materials
{
	internal class Shampoo : InventoryItem
	{
		public Shampoo() : base(0, 0, ContentHandler.GetItemTextureBounds("shampoo"))
		{
			Category = "Cleaning Product";
			Stackable = true;
			Name = "Shampoo";
			Description = "A composition of various chemicals designed to make your hair shiny and clean.";
			NewInventoryItemType = InventoryItemType.SHAMPOO;
		}
	}
}
