/*
 * Copper arm armor. Fixed texture and upper-arm names go to ArmArmor, and the inventory type is
 * set once the base constructor has run.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    class CopperArms : ArmArmor
    {
        private static string _itemName = "Copper Arms";
        private static InventoryItemType _itemType = InventoryItemType.COPPER_ARMS;
        private static string _textureName = "copper_arms";
        private static string _frontUpperArmTextureName = "copper_upperarm";
        /// <summary>
        /// Front and back upper arms share "copper_upperarm", and female wearers use
        /// "copper_upperarm_female" on both sides.
        /// </summary>
        private static string _backUpperArmTextureName = "copper_upperarm";
        private static string _femaleFrontUpperArmTextureName = "copper_upperarm_female";
        private static string _femaleBackUpperArmTextureName = "copper_upperarm_female";

        public CopperArms()
            : base(_textureName, _itemName, _frontUpperArmTextureName, _backUpperArmTextureName, _femaleFrontUpperArmTextureName, _femaleBackUpperArmTextureName)
        {
            base.NewInventoryItemType = _itemType;
        }
    }
}
