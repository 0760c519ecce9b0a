/*
 * Back armor displayed as "Hybrid Reactor Pack", built from a texture name and a display name and
 * tagged with its inventory item type.
 */
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    class XeniteBackpack : BackArmor
    {
        public XeniteBackpack()
            : base(_textureName, _itemName) 
        {
            // Assigned after the base constructor has run.
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Hybrid Reactor Pack";
        private static string _textureName = "xenite_reactor_backpack";
        private static InventoryItemType _itemType = InventoryItemType.XENITE_BACKPACK;
    }
}
