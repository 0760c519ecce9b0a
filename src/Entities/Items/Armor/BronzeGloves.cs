/*
 * Bronze gloves. The item, hand-animation and forearm texture names for both genders go to
 * GloveArmor, then the inventory type is set after the base constructor returns.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    class BronzeGloves : GloveArmor
    {
        private static string _armorPieceName = "Bronze Gloves";
        private static InventoryItemType _itemType = InventoryItemType.BRONZE_GLOVES;
        private static string _itemTextureName = "bronze_gloves";
        private static string _itemAnimationTextureName = "bronze_hand";
        /// <summary>
        /// The female hand texture is passed in the slot right after the male one. The arguments
        /// must follow GloveArmor's parameter order, since all are strings and a swap would still
        /// compile.
        /// </summary>
        private static string _femaleItemAnimationTextureName = "bronze_glove_female";
        private static string _frontLowerArmTextureName = "bronze_forearm";
        private static string _backLowerArmTextureName = "bronze_forearm";
        private static string _femaleFrontLowerArmTextureName = "bronze_forearm_female";
        private static string _femaleBackLowerArmTextureName = "bronze_forearm_female";

        public BronzeGloves()
            : base(_itemTextureName, _itemAnimationTextureName, _femaleItemAnimationTextureName, _armorPieceName, _frontLowerArmTextureName, _backLowerArmTextureName, _femaleFrontLowerArmTextureName, _femaleBackLowerArmTextureName)
        {
            base.NewInventoryItemType = _itemType;
        }
    }
}
