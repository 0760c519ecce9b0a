/*
 * Defines the Ghost Hide gloves by passing fixed names to GloveArmor's eight-argument constructor,
 * so female characters get their own glove and forearm textures. The item texture name only
 * supplies the bounds from ContentHandler.GetItemTextureBounds.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class GhostHideGloves : GloveArmor
    {
        private static string _armorPieceName = "Ghost Hide Gloves";
        private static InventoryItemType _itemType = InventoryItemType.GHOST_HIDE_GLOVES;

        private static string _itemTextureName = "ghost_hide_gloves";
        private static string _itemAnimationTextureName = "ghost_hide_glove";
        private static string _femaleItemAnimationTextureName = "ghost_hide_glove_female";
        /// <summary>
        /// The front and back forearms use one texture, and the female forearms share a second one.
        /// </summary>
        private static string _frontLowerArmTextureName = "ghost_hide_forearm";
        private static string _backLowerArmTextureName = "ghost_hide_forearm";
        private static string _femaleFrontLowerArmTextureName = "ghost_hide_forearm_female";
        private static string _femaleBackLowerArmTextureName = "ghost_hide_forearm_female";

        public GhostHideGloves()
            : base(_itemTextureName, _itemAnimationTextureName, _femaleItemAnimationTextureName, _armorPieceName, _frontLowerArmTextureName,
                   _backLowerArmTextureName, _femaleFrontLowerArmTextureName, _femaleBackLowerArmTextureName)
        {
            // Tags the instance as GHOST_HIDE_GLOVES.
            NewInventoryItemType = _itemType;
        }
    }
}
