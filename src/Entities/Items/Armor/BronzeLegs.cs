/*
 * Bronze leg armor. Pelvis and thigh names for each gender go to LegArmor, and the inventory type
 * is assigned after the base constructor.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    class BronzeLegs : LegArmor
    {
        private static string _itemName = "Bronze Legs";
        private static InventoryItemType _itemType = InventoryItemType.BRONZE_LEGS;
        private static string _textureName = "bronze_legs";
        private static string _pelvisTextureName = "bronze_pelvis";
        private static string _frontUpperlegTextureName = "bronze_thigh";
        private static string _backUpperlegTextureName = "bronze_thigh";
        private static string _femalePelvisTextureName = "bronze_pelvis_female";
        private static string _femaleFrontUpperlegTextureName = "bronze_thigh_female";
        private static string _femaleBackUpperlegTextureName = "bronze_thigh_female";

        /// <summary>
        /// The argument order is male pelvis, front thigh and back thigh, then the same three for
        /// females. All are strings, so a misordering compiles without error.
        /// </summary>
        public BronzeLegs()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName, _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName)
        {
            base.NewInventoryItemType = _itemType;
        }
    }
}
