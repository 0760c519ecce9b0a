/*
 * Tin boot armor that passes an item texture, male and female boot textures, the display name and
 * male and female lower-leg textures to the base. In each pair, one name serves both legs.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class TinBoots : BootArmor
    {
        public TinBoots()
            : base(_itemTextureName, _textureName, _femaleTextureName, _itemName, _frontLowerlegTextureName, _backLowerlegTextureName, _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Tin Boots";
        private static InventoryItemType _itemType = InventoryItemType.TIN_BOOTS;
        private static string _itemTextureName = "tin_boots";
        private static string _textureName = "tin_boot";
        private static string _femaleTextureName = "tin_boot_female";
        private static string _frontLowerlegTextureName = "tin_lowerleg";
        private static string _backLowerlegTextureName = "tin_lowerleg";
        private static string _femaleFrontLowerlegTextureName = "tin_lowerleg_female";
        private static string _femaleBackLowerlegTextureName = "tin_lowerleg_female";
    }
}
