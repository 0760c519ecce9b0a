/*
 * Copper leg armor. Pelvis and thigh names for each gender go to LegArmor, and the inventory type
 * is set after the base constructor.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    class CopperLegs : LegArmor
    {
        private static string _itemName = "Copper Legs";
        private static InventoryItemType _itemType = InventoryItemType.COPPER_LEGS;
        private static string _textureName = "copper_legs";
        private static string _pelvisTextureName = "copper_pelvis";
        private static string _frontUpperlegTextureName = "copper_thigh";
        /// <summary>
        /// Front and back thighs share one texture for each gender.
        /// </summary>
        private static string _backUpperlegTextureName = "copper_thigh";
        private static string _femalePelvisTextureName = "copper_pelvis_female";
        private static string _femaleFrontUpperlegTextureName = "copper_thigh_female";
        private static string _femaleBackUpperlegTextureName = "copper_thigh_female";

        /// <summary>
        /// The argument order is male pelvis, front thigh and back thigh, then the female three.
        /// Since all are strings, a misordering compiles without error.
        /// </summary>
        public CopperLegs()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName, _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName)
        {
            base.NewInventoryItemType = _itemType;
        }
    }
}
