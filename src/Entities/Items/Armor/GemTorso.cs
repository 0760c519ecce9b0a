/*
 * Defines the gem torso as a TorsoArmor with neck, ribcage and stomach textures and their female
 * variants, set up from static constants.
 */
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Armor
{
    [DataContract(Name = "GemTorso", Namespace = "")]
    internal class GemTorso : TorsoArmor
    {
        private static string _armorPieceName = "Gem Torso";
        private static InventoryItemType _itemType = InventoryItemType.GEM_TORSO;

        private static string _itemTextureName = "jewel_torso";
        private static string _neckTextureName = "jewel_neck";
        private static string _ribcageTextureName = "jewel_ribcage";
        private static string _stomachTextureName = "jewel_stomach";
        private static string _femaleNeckTextureName = "jewel_neck_female";
        private static string _femaleRibcageTextureName = "jewel_ribcage_female";
        private static string _femaleStomachTextureName = "jewel_stomach_female";

        /// <summary>
        /// Unlike the other gem pieces, it passes sprite bounds looked up by texture name through
        /// ContentHandler.GetItemTextureBounds instead of the texture name itself, so that lookup
        /// runs each time an instance is built.
        /// </summary>
        public GemTorso()
            : base(ContentHandler.GetItemTextureBounds(_itemTextureName), _armorPieceName, _neckTextureName,
                _ribcageTextureName, _stomachTextureName, _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
