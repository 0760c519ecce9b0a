/*
 * Defines the stackable Chap Stick item in the Cleaning Product category, with its sprite, name,
 * description and item type.
 */
using System.Linq;

namespace SignsOfLife.Entities.Items.Materials
{
    class ChapStick : InventoryItem
    {
        public ChapStick() : base(0.0f, 0.0f, ContentHandler.GetItemTextureBounds("chap_stick"))
        {
            Category = "Cleaning Product";
            Stackable = true;
            Name = "Chap Stick";
            Description = "A small stick of stuff to keep your lips from getting chapped.";
            NewInventoryItemType = InventoryItemType.CHAP_STICK;
        }
    }
}
