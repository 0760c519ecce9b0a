/*
 * Silver arm armor that passes the base a display name, an item texture, and separate male and
 * female upper-arm textures. In each pair, one name serves both the front and the back arm.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class SilverArms : ArmArmor
    {
        /// <summary>
        /// The six-argument base call supplies the female names explicitly, unlike the rubber arms,
        /// which pass only the shared pair.
        /// </summary>
        public SilverArms()
            : base(_textureName, _itemName, _frontUpperArmTextureName, _backUpperArmTextureName, _femaleFrontUpperArmTextureName, _femaleBackUpperArmTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Silver Arms";
        private static InventoryItemType _itemType = InventoryItemType.SILVER_ARMS;
        private static string _textureName = "silver_arms";
        private static string _frontUpperArmTextureName = "silver_upperarm";
        private static string _backUpperArmTextureName = "silver_upperarm";
        /// <summary>
        /// Female variants differ from the male names only by the _female suffix.
        /// </summary>
        private static string _femaleFrontUpperArmTextureName = "silver_upperarm_female";
        private static string _femaleBackUpperArmTextureName = "silver_upperarm_female";
    }
}
