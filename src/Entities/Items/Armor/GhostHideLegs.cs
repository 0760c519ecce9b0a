/*
 * Defines the Ghost Hide legs through LegArmor's eight-argument constructor, which takes a pelvis
 * texture and front and back thigh textures, each with a female counterpart.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Armor;

namespace SignsOfLife.Entities.Items.Armor
{
    class GhostHideLegs : LegArmor
    {
        private static string _itemName = "Ghost Hide Legs";
        private static InventoryItemType _itemType = InventoryItemType.GHOST_HIDE_LEGS;

        private static string _textureName = "ghost_hide_legs";
        private static string _pelvisTextureName = "ghost_hide_pelvis";
        /// <summary>
        /// The front and back thighs share one texture.
        /// </summary>
        private static string _frontUpperlegTextureName = "ghost_hide_thigh";
        private static string _backUpperlegTextureName = "ghost_hide_thigh";
        private static string _femalePelvisTextureName = "ghost_hide_pelvis_female";
        /// <summary>
        /// The female thigh texture is named upperleg, while the male one is named thigh; the names
        /// pass to the base as they stand.
        /// </summary>
        private static string _femaleFrontUpperlegTextureName = "ghost_hide_upperleg_female";
        private static string _femaleBackUpperlegTextureName = "ghost_hide_upperleg_female";

        public GhostHideLegs()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName,
                   _backUpperlegTextureName, _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
