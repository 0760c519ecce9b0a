/*
 * Defines a headband that passes its texture and name to HatClothing and records its inventory
 * type, leaving HidesHair and HidesFacialHair at their default false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class HatHeadband : HatClothing
    {
        private static String _itemName = "Headband";
        private static String _hatTextureName = "hat_headband";
        private static InventoryItemType _itemType = InventoryItemType.HAT_HEADBAND;

        public HatHeadband()
            : base(_hatTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
