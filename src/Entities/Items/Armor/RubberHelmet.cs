/*
 * Rubber helmet, built from one texture name with no female variant, which also turns on the
 * inherited _DrawSkinUnder flag.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class RubberHelmet : HelmetArmor
    {
        public RubberHelmet()
            : base(_textureName, _itemName) 
        {
            NewInventoryItemType = _itemType;
            // Set after the base constructor, so this flag is what each new instance ends up with.
            _DrawSkinUnder = true;
        }

        private static string _itemName = "Rubber Helmet";
        private static InventoryItemType _itemType = InventoryItemType.RUBBER_HELMET;
        private static string _textureName = "rubber_helmet";
    }
}
