/*
 * Declares plated hide gloves for GloveArmor: icon texture, male and female hand-animation
 * textures, display name, then male and female forearm textures, with front and back forearms
 * sharing one name per gender.
 */
namespace SignsOfLife.Entities.Items.Armor
{
    internal class PlatedHideGloves : GloveArmor
    {
        private const string ArmorPieceName = "Plated Hide Gloves";
        private const InventoryItemType ItemType = InventoryItemType.PLATED_HIDE_GLOVES;
        private static string _frontLowerArmTextureName = "plated_hide_forearm";
        private static string _backLowerArmTextureName = "plated_hide_forearm";
        private static string _femaleFrontLowerArmTextureName = "plated_hide_forearm_female";
        private static string _femaleBackLowerArmTextureName = "plated_hide_forearm_female";
        private const string _itemTextureName = "plated_hide_gloves";
        private const string ItemAnimationTextureName = "plated_hide_gloves";
        private const string FemaleItemAnimationTextureName = "plated_hide_glove_female";

        /// <summary>
        /// The first four arguments are literals equal to the constants declared above, so changing
        /// a constant alone does not change what the base receives.
        /// </summary>
        public PlatedHideGloves()
            : base("plated_hide_gloves", "plated_hide_gloves", "plated_hide_glove_female", "Plated Hide Gloves", _frontLowerArmTextureName, _backLowerArmTextureName, _femaleFrontLowerArmTextureName, _femaleBackLowerArmTextureName)
        {
            NewInventoryItemType = InventoryItemType.PLATED_HIDE_GLOVES;
        }
    }
}
