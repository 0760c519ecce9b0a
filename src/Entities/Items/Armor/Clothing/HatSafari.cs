/*
 * Defines a safari hat that takes its texture and name through HatClothing, records its inventory
 * type and sets HidesHair, keeping HidesFacialHair at the default false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class HatSafari : HatClothing
    {
        private static String _itemName = "Safari Hat";
        private static String _hatTextureName = "hat_safari";
        private static InventoryItemType _itemType = InventoryItemType.HAT_SAFARI;

        public HatSafari()
            : base(_hatTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            HidesHair = true;
        }
    }
}
