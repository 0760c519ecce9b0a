/*
 * Defines cargo pants by passing one thigh and one lower-leg texture for both the back and front
 * leg, plus a matching female set, to PantsClothing's twelve-argument constructor, then setting
 * the inventory type.
 */
using System;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class PantsCargo : PantsClothing
    {
        private static String _itemTextureName = "pants_cargo";
        private static String _itemName = "Cargo Pants";

        /// <summary>
        /// Each leg name is passed twice, as back then front, because the base constructor's order
        /// is pelvis, back thigh, back lower leg, front thigh, front lower leg.
        /// </summary>
        private static String _pelvisTextureName = "pants_cargo_pelvis";
        private static String _thighTextureName = "pants_cargo_upperleg";
        private static String _lowerLegTextureName = "pants_cargo_lowerleg";

        private static String _femalePelvisTextureName = "pants_cargo_pelvis_female";
        private static String _femaleThighTextureName = "pants_cargo_thigh_female";
        private static String _femaleLowerLegTextureName = "pants_cargo_lowerleg_female";

        private static InventoryItemType _itemType = InventoryItemType.PANTS_CARGO;

        public PantsCargo()
            : base(_itemTextureName, _itemName,
            _pelvisTextureName, _thighTextureName, _lowerLegTextureName, _thighTextureName, _lowerLegTextureName,
            _femalePelvisTextureName, _femaleThighTextureName, _femaleLowerLegTextureName, _femaleThighTextureName, _femaleLowerLegTextureName)
        {
            NewInventoryItemType = _itemType;
            _DrawSkinUnder = true;
        }
    }
}
