/*
 * Tin helmet with separate male and female textures. It sets all three inherited flags:
 * _DrawSkinUnder, HidesFacialHair and HidesHair.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class TinHelmet : HelmetArmor
    {
        public TinHelmet()
            : base(_textureName, _femaleTextureName, _itemName) 
        {
            NewInventoryItemType = _itemType;
            _DrawSkinUnder = true;
            // The only helmet here that also hides facial hair.
            HidesFacialHair = true;
            HidesHair = true;
        }

        private static string _itemName = "Tin Helmet";
        private static InventoryItemType _itemType = InventoryItemType.TIN_HELMET;
        private static string _textureName = "tin_helmet";
        private static string _femaleTextureName = "tin_helmet_female";
    }
}
