/*
 * Bronze arm armor. Fixed item, texture and upper-arm names are handed to ArmArmor, and the
 * inventory type is set once the base constructor has run.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    class BronzeArms : ArmArmor
    {
        private static string _itemName = "Bronze Arms";
        private static InventoryItemType _itemType = InventoryItemType.BRONZE_ARMS;
        private static string _textureName = "bronze_arms";
        private static string _frontUpperArmTextureName = "bronze_upperarm";
        /// <summary>
        /// Front and back upper arms share one texture. Only the female pair uses a different one.
        /// </summary>
        private static string _backUpperArmTextureName = "bronze_upperarm";
        private static string _femaleFrontUpperArmTextureName = "bronze_upperarm_female";
        private static string _femaleBackUpperArmTextureName = "bronze_upperarm_female";

        public BronzeArms()
            : base(_textureName, _itemName, _frontUpperArmTextureName, _backUpperArmTextureName, _femaleFrontUpperArmTextureName, _femaleBackUpperArmTextureName)
        {
            base.NewInventoryItemType = _itemType;
        }
    }
}
