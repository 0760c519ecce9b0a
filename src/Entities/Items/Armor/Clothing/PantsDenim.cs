/*
 * Defines denim pants by handing one thigh and one lower-leg texture for both legs, plus a female
 * set in the same layout, to the twelve-argument PantsClothing constructor, then recording the
 * inventory type.
 */
using System;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class PantsDenim : PantsClothing
    {
        private static String _itemTextureName = "pants_denim";
        private static String _itemName = "Denim Pants";

        /// <summary>
        /// The thigh and lower-leg names appear twice in the base call, filling the back-leg and
        /// then the front-leg slots, so both legs render identically.
        /// </summary>
        private static String _pelvisTextureName = "pants_denim_pelvis";
        private static String _thighTextureName = "pants_denim_upperleg";
        private static String _lowerLegTextureName = "pants_denim_lowerleg";

        private static String _femalePelvisTextureName = "pants_denim_pelvis_female";
        private static String _femaleThighTextureName = "pants_denim_thigh_female";
        private static String _femaleLowerLegTextureName = "pants_denim_lowerleg_female";

        private static InventoryItemType _itemType = InventoryItemType.PANTS_DENIM;
        
        public PantsDenim()
            : base(_itemTextureName, _itemName,
            _pelvisTextureName, _thighTextureName, _lowerLegTextureName, _thighTextureName, _lowerLegTextureName,
            _femalePelvisTextureName, _femaleThighTextureName, _femaleLowerLegTextureName, _femaleThighTextureName, _femaleLowerLegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
