/*
 * Bone torso: resolves its icon bounds from the item texture name through ContentHandler, then
 * passes them with the piece name and the neck, ribcage and stomach textures for each gender to
 * TorsoArmor, and sets its item type.
 */
using SignsOfLife.Entities.Player;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Armor
{
    class BoneTorso : TorsoArmor
    {
        private static string _armorPieceName = "Bone Torso";
        private static InventoryItemType _itemType = InventoryItemType.BONE_TORSO;

        /// <summary>
        /// Unlike the other bone pieces, this name is resolved to bounds here rather than passed on
        /// as a string.
        /// </summary>
        private static string _itemTextureName = "bone_torso";
        private static string _neckTextureName = "bone_neck";
        private static string _ribcageTextureName = "bone_ribcage";
        private static string _stomachTextureName = "bone_stomach";
        private static string _femaleNeckTextureName = "bone_neck_female";
        private static string _femaleRibcageTextureName = "bone_ribcage_female";
        private static string _femaleStomachTextureName = "bone_stomach_female";

        public BoneTorso()
            : base(ContentHandler.GetItemTextureBounds(_itemTextureName), _armorPieceName, _neckTextureName, _ribcageTextureName, _stomachTextureName, _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
