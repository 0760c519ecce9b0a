/*
 * Defines a mask that takes its texture and name through HatClothing, records its inventory type
 * and sets both HidesHair and HidesFacialHair to true.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class LuchadorMask : HatClothing
    {
        private static String _itemName = "Luchador Mask";
        private static String _hatTextureName = "luchador_mask";
        private static InventoryItemType _itemType = InventoryItemType.LUCHADOR_MASK;

        public LuchadorMask()
            : base(_hatTextureName, _itemName)
        {
            NewInventoryItemType = _itemType;
            HidesHair = true;
            HidesFacialHair = true;
        }
    }



}
