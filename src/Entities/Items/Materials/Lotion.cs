/*
 * Defines the stackable Lotion item in the Cleaning Product category, with its sprite, name,
 * description and item type.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Materials
{
    class Lotion : InventoryItem
    {
        public Lotion() : base(0.0f, 0.0f, ContentHandler.GetItemTextureBounds("lotion"))
        {
            Category = "Cleaning Product";
            Stackable = true;
            Name = "Lotion";
            Description = "A small container of lotion.";
            NewInventoryItemType = InventoryItemType.LOTION;
        }
    }
}
