/*
 * Steel helmet with separate male and female textures; unlike the silver and tin helmets, it sets
 * none of the _DrawSkinUnder, HidesHair or HidesFacialHair flags.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class SteelHelmet : HelmetArmor
    {
        public SteelHelmet()
            : base(_textureName, _femaleTextureName, _itemName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Steel Helmet";
        private static InventoryItemType _itemType = InventoryItemType.STEEL_HELMET;
        private static string _textureName = "steel_helmet";
        private static string _femaleTextureName = "steel_helmet_female";
    }
}
