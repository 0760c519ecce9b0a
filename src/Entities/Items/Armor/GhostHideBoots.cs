/*
 * Defines the Ghost Hide boots as a BootArmor whose constructor passes fixed texture names and a
 * display name to the eight-argument base constructor. That constructor takes separate female boot
 * and lower-leg textures. The body then tags the instance with its inventory item type.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class GhostHideBoots : BootArmor
    {
        private static string _itemName = "Ghost Hide Boots";
        private static InventoryItemType _itemType = InventoryItemType.GHOST_HIDE_BOOTS;

        private static string _itemTextureName = "ghost_hide_boots";
        private static string _textureName = "ghost_hide_boot";
        private static string _femaleTextureName = "ghost_hide_boot_female";
        /// <summary>
        /// The front and back lower legs share one texture, and the two female lower legs share
        /// another.
        /// </summary>
        private static string _frontLowerlegTextureName = "ghost_hide_lowerleg";
        private static string _backLowerlegTextureName = "ghost_hide_lowerleg";
        private static string _femaleFrontLowerlegTextureName = "ghost_hide_lowerleg_female";
        private static string _femaleBackLowerlegTextureName = "ghost_hide_lowerleg_female";

        /// <summary>
        /// The base call can only read these names because they are static; instance fields cannot
        /// be used before the base constructor has run.
        /// </summary>
        public GhostHideBoots()
            : base(_itemTextureName, _textureName, _femaleTextureName, _itemName, _frontLowerlegTextureName,
                  _backLowerlegTextureName, _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName)
        {
            // The item type is set in the body, after every texture name has reached the base.
            NewInventoryItemType = _itemType;
        }
    }
}
