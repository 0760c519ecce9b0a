/*
 * Tin arm armor that passes the base a display name, an item texture, and separate male and female
 * upper-arm textures. In each pair, one name serves both the front and the back arm.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class TinArms : ArmArmor
    {
        public TinArms()
            : base(_textureName, _itemName, _frontUpperArmTextureName, _backUpperArmTextureName, _femaleFrontUpperArmTextureName, _femaleBackUpperArmTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Tin Arms";
        private static InventoryItemType _itemType = InventoryItemType.TIN_ARMS;
        private static string _textureName = "tin_arms";
        private static string _frontUpperArmTextureName = "tin_upperarm";
        private static string _backUpperArmTextureName = "tin_upperarm";
        private static string _femaleFrontUpperArmTextureName = "tin_upperarm_female";
        private static string _femaleBackUpperArmTextureName = "tin_upperarm_female";
    }
}
