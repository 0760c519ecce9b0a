/*
 * Defines a bandana worn in the hat slot: it passes its texture and name to HatClothing, records
 * its inventory type and sets HidesHair, leaving HidesFacialHair at its default false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class HatBandana : HatClothing
    {
        private static String _itemName = "Bandana";
        private static String _hatTextureName = "hat_bandana";
        private static InventoryItemType _itemType = InventoryItemType.HAT_BANDANA;

        public HatBandana()
            : base(_hatTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            HidesHair = true;
        }
    }
}
