/*
 * Silver boot armor that passes an item texture, male and female boot textures, the display name
 * and male and female lower-leg textures to the base. In each pair, one name serves both the front
 * and the back leg.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class SilverBoots : BootArmor
    {
        /// <summary>
        /// Argument order matters: item texture, boot texture, female boot texture, then the name,
        /// male front and back lower legs, then the female front and back lower legs.
        /// </summary>
        public SilverBoots()
            : base(_itemTextureName, _textureName, _femaleTextureName, _itemName, _frontLowerlegTextureName, _backLowerlegTextureName, _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Silver Boots";
        private static InventoryItemType _itemType = InventoryItemType.SILVER_BOOTS;
        private static string _itemTextureName = "silver_boots";
        private static string _textureName = "silver_boot";
        private static string _femaleTextureName = "silver_boot_female";
        private static string _frontLowerlegTextureName = "silver_lowerleg";
        private static string _backLowerlegTextureName = "silver_lowerleg";
        private static string _femaleFrontLowerlegTextureName = "silver_lowerleg_female";
        private static string _femaleBackLowerlegTextureName = "silver_lowerleg_female";
    }
}
