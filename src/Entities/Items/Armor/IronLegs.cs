/*
 * Defines the Iron legs through LegArmor's eight-argument constructor. It gives male and female
 * pelvis and thigh textures and tags the inventory item type.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class IronLegs : LegArmor
    {
        private static string _itemName = "Iron Legs";
        private static InventoryItemType _itemType = InventoryItemType.IRON_LEGS;

        private static string _textureName = "iron_legs";
        private static string _pelvisTextureName = "iron_pelvis";
        /// <summary>
        /// The front and back thighs share one texture, and the female thighs share another.
        /// </summary>
        private static string _frontUpperlegTextureName = "iron_thigh";
        private static string _backUpperlegTextureName = "iron_thigh";
        private static string _femalePelvisTextureName = "iron_pelvis_female";
        private static string _femaleFrontUpperlegTextureName = "iron_thigh_female";
        private static string _femaleBackUpperlegTextureName = "iron_thigh_female";

        public IronLegs()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName,
                   _backUpperlegTextureName, _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
