/*
 * Defines a shoe item whose inventory icon, display name and single foot texture are passed to
 * ShoesClothing, then stamps the item with its own inventory type.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class HahnsShoes : ShoesClothing
    {
        private static String _itemTextureName = "shoes_drHahn";
        private static String _itemName = "Hahn's Shoes";
        private static String _shoeTextureName = "chickenmancer_foot";
        private static InventoryItemType _itemType = InventoryItemType.HAHNS_SHOES;

        public HahnsShoes()
            : base(_itemTextureName, _itemName, _shoeTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
