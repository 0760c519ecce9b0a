/*
 * Defines a pair of work pants by passing one thigh and one lower-leg texture for both legs, plus
 * a separate female set, to the twelve-argument PantsClothing constructor and then assigning the
 * inventory type.
 */
using System;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class PantsHephaestusWork : PantsClothing
    {
        private static String _itemTextureName = "pants_hephaestus_workpants";
        private static String _itemName = "Hephaestus Work Pants";

        /// <summary>
        /// Male textures; thigh and lower leg are each passed twice, as back then front, following
        /// the base order pelvis, back thigh, back lower leg, front thigh, front lower leg.
        /// </summary>
        private static String _pelvisTextureName = "hephaestus_workpants_pelvis";
        private static String _thighTextureName = "hephaestus_workpants_upperleg";
        private static String _lowerLegTextureName = "hephaestus_workpants_lowerleg";

        private static String _femalePelvisTextureName = "hephaestus_workpants_pelvis_female";
        private static String _femaleThighTextureName = "hephaestus_workpants_thigh_female";
        private static String _femaleLowerLegTextureName = "hephaestus_workpants_lowerleg_female";

        /// <summary>
        /// Assigned to NewInventoryItemType once the base constructor has finished.
        /// </summary>
        private static InventoryItemType _itemType = InventoryItemType.HEPH_WORK_PANTS;

        public PantsHephaestusWork()
            : base(_itemTextureName, _itemName,
            _pelvisTextureName, _thighTextureName, _lowerLegTextureName, _thighTextureName, _lowerLegTextureName,
            _femalePelvisTextureName, _femaleThighTextureName, _femaleLowerLegTextureName, _femaleThighTextureName, _femaleLowerLegTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
