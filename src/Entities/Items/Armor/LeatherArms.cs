/*
 * Defines the Leather arms through ArmArmor's six-argument constructor, which, unlike the
 * four-argument form, also takes female upper-arm textures. The front and back arms share one
 * texture for each gender.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class LeatherArms : ArmArmor
    {
        private static string _itemName = "Leather Arms";
        private static InventoryItemType _itemType = InventoryItemType.LEATHER_ARMS;

        private static string _textureName = "leather_arms";
        private static string _frontUpperArmTextureName = "leather_upperarm";
        private static string _backUpperArmTextureName = "leather_upperarm";
        private static string _femaleFrontUpperArmTextureName = "leather_upperarm_female";
        private static string _femaleBackUpperArmTextureName = "leather_upperarm_female";

        public LeatherArms()
            : base(_textureName, _itemName, _frontUpperArmTextureName, _backUpperArmTextureName, _femaleFrontUpperArmTextureName,
                   _femaleBackUpperArmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
