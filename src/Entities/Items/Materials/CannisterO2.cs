/*
 * Defines the O2 cannister inventory item with its sprite, Cannister category, display name and
 * item type.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Materials
{
    class CannisterO2 : InventoryItem
    {
        public CannisterO2()
            : base(0, 0, ContentHandler.GetItemTextureBounds("cannister_O2"))
        {
            Category = "Cannister";

            Name = "O2 Cannister";
            NewInventoryItemType = InventoryItemType.CANNISTER_O2;
        }
    }
}
