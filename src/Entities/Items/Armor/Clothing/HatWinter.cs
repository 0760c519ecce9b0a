/*
 * Defines a winter hat that hands its texture and name to HatClothing, records its inventory type
 * and sets HidesHair, leaving HidesFacialHair at the default false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class HatWinter : HatClothing
    {
        private static String _itemName = "Winter Hat";
        private static String _hatTextureName = "hat_winter";
        private static InventoryItemType _itemType = InventoryItemType.HAT_WINTER;

        public HatWinter()
            : base(_hatTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            HidesHair = true;
        }
    }
}
