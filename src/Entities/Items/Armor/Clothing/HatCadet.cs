/*
 * Defines a cadet hat that takes its texture and name through HatClothing, records its inventory
 * type and sets HidesHair while HidesFacialHair keeps its default false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class HatCadet : HatClothing
    {
        private static String _itemName = "Cadet Hat";
        private static String _hatTextureName = "hat_cadet";
        private static InventoryItemType _itemType = InventoryItemType.HAT_CADET;

        public HatCadet()
            : base(_hatTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            HidesHair = true;
        }
    }
}
