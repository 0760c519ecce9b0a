/*
 * Silver helmet with separate male and female textures. It also sets the inherited _DrawSkinUnder
 * and HidesHair flags after the base constructor runs.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class SilverHelmet : HelmetArmor
    {
        public SilverHelmet()
            : base(_textureName, _femaleTextureName, _itemName) 
        {
            _DrawSkinUnder = true;
            NewInventoryItemType = _itemType;
            // Hair is hidden, but facial hair is left alone; the tin helmet also sets
            // HidesFacialHair.
            HidesHair = true;
        }

        private static string _itemName = "Silver Helmet";
        private static InventoryItemType _itemType = InventoryItemType.SILVER_HELMET;
        private static string _textureName = "silver_helmet";
        private static string _femaleTextureName = "silver_helmet_female";
    }
}
