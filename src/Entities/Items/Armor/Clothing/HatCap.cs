/*
 * Defines a cap that passes its texture and name to HatClothing, stores its inventory type and
 * turns on HidesHair, leaving HidesFacialHair at the default false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class HatCap : HatClothing
    {
        private static String _itemName = "Cap";
        private static String _hatTextureName = "hat_cap";
        private static InventoryItemType _itemType = InventoryItemType.HAT_CAP;
        public HatCap()
            : base(_hatTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            HidesHair = true;
        }
    }
}
