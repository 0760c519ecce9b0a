/*
 * Rubber boot armor that passes the base an item texture, a boot texture, the display name and one
 * lower-leg texture used for both legs, with no female-specific names.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class RubberBoots : BootArmor
    {
        public RubberBoots()
            : base(_itemTextureName, _textureName, _itemName, _frontLowerlegTextureName, _backLowerlegTextureName) 
        {
            // Assigned in the body, so it is set after the base constructor has finished.
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Rubber Boots";
        private static InventoryItemType _itemType = InventoryItemType.RUBBER_BOOTS;
        private static string _itemTextureName = "rubber_boots";
        private static string _textureName = "rubber_boot";
        private static string _frontLowerlegTextureName = "rubber_lowerleg";
        private static string _backLowerlegTextureName = "rubber_lowerleg";
    }
}
