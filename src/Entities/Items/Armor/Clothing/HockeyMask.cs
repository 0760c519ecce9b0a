/*
 * Defines a hockey mask built on HelmetArmor from its texture and name; it records its inventory
 * type, explicitly sets HidesHair and HidesFacialHair to false and sets _DrawSkinUnder to true.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class HockeyMask : HelmetArmor
    {
        private static String _itemName = "Hockey Mask";
        private static String _hatTextureName = "hockey_mask";
        private static InventoryItemType _itemType = InventoryItemType.HOCKEY_MASK;

        public HockeyMask()
            : base(_hatTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            HidesHair = false;
            HidesFacialHair = false;
            _DrawSkinUnder = true;
        }
    }
}
