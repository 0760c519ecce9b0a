/*
 * Base for gem items: the texture bounds come from the given item name, the item stacks, and the
 * inventory cursor shows EQUIP_ARMOR.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class Gem : InventoryItem {
        public Gem(string itemName) : 
            base(0, 0, ContentHandler.GetItemTextureBounds(itemName)) {

            Category = "Gems";
            Stackable = true;
            AutoOrganizeString = "jeweler";
            InventoryCursorOverrideType = CursorType.EQUIP_ARMOR;
        }

    }
}
