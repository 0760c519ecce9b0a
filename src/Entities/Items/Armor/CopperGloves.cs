/*
 * Copper gloves. Item, hand-animation and forearm names for both genders go to GloveArmor, and the
 * inventory type is assigned after the base constructor returns.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    class CopperGloves : GloveArmor
    {
        private static string _armorPieceName = "Copper Gloves";
        private static InventoryItemType _itemType = InventoryItemType.COPPER_GLOVES;
        private static string _itemTextureName = "copper_gloves";
        private static string _itemAnimationTextureName = "copper_hand";
        private static string _femaleItemAnimationTextureName = "copper_glove_female";
        private static string _frontLowerArmTextureName = "copper_forearm";
        /// <summary>
        /// Front and back forearms share one texture, as do the female pair. The eight string
        /// arguments must stay in GloveArmor's parameter order, because a swap still compiles.
        /// </summary>
        private static string _backLowerArmTextureName = "copper_forearm";
        private static string _femaleFrontLowerArmTextureName = "copper_forearm_female";
        private static string _femaleBackLowerArmTextureName = "copper_forearm_female";

        public CopperGloves()
            : base(_itemTextureName, _itemAnimationTextureName, _femaleItemAnimationTextureName, _armorPieceName, _frontLowerArmTextureName, _backLowerArmTextureName, _femaleFrontLowerArmTextureName, _femaleBackLowerArmTextureName)
        {
            base.NewInventoryItemType = _itemType;
        }
    }
}
