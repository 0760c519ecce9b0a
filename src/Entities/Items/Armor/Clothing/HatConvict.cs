/*
 * Defines a convict hat that hands its texture and name to HatClothing, records its inventory type
 * and sets HidesHair, while HidesFacialHair stays at the default false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class HatConvict : HatClothing
    {
        private static String _itemName = "Convict Hat";
        private static String _hatTextureName = "hat_convict";
        private static InventoryItemType _itemType = InventoryItemType.HAT_CONVICT;

        public HatConvict()
            : base(_hatTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            HidesHair = true;
        }
    }
}
