/*
 * Defines a wide-brim hat that passes its texture and name to HatClothing, stores its inventory
 * type and turns on HidesHair, while HidesFacialHair keeps its default false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class HatWideBrim : HatClothing
    {
        private static String _itemName = "Wide Brim Hat";
        private static String _hatTextureName = "hat_wide_brim";
        private static InventoryItemType _itemType = InventoryItemType.HAT_WIDE_BRIM;

        public HatWideBrim()
            : base(_hatTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            HidesHair = true;
        }
    }
}
