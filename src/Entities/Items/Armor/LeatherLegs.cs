/*
 * Defines the Leather legs through LegArmor's eight-argument constructor. It gives male and female
 * pelvis and thigh textures and tags the inventory item type.
 */
using Microsoft.Xna.Framework;
using Demina;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Armor
{
    class LeatherLegs : LegArmor
    {
        private static string _itemName = "Leather Legs";
        private static InventoryItemType _itemType = InventoryItemType.LEATHER_LEGS;

        private static string _textureName = "leather_legs";
        private static string _pelvisTextureName = "leather_pelvis";
        /// <summary>
        /// The front and back thighs share one texture, and the two female thighs share
        /// leather_thigh_female.
        /// </summary>
        private static string _frontUpperlegTextureName = "leather_thigh";
        private static string _backUpperlegTextureName = "leather_thigh";
        private static string _femalePelvisTextureName = "leather_pelvis_female";
        private static string _femaleFrontUpperlegTextureName = "leather_thigh_female";
        private static string _femaleBackUpperlegTextureName = "leather_thigh_female";

        public LeatherLegs()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName,
                   _backUpperlegTextureName, _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
