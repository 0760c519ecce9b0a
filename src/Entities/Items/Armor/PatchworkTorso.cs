using System;

namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// Only the ribcage is covered; the neck and stomach names are null for both bodies.
    /// </summary>
    class PatchworkTorso : TorsoArmor
    {
        /// <summary>
        /// Creates a complete patchwork torso object.
        /// </summary>
        public PatchworkTorso()
            : base(ContentHandler.GetItemTextureBounds(_itemTextureName),
            _armorPieceName, _neckTextureName, _ribcageTextureName, _stomachTextureName,
            _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName)
        {
            // This sets the item type for this torso.
            NewInventoryItemType = _itemType;
            // Drawing the skin underneath lets the bare neck and stomach show.
            _DrawSkinUnder = true;
        }

        #region Instance Parameters

        /// <summary>
        /// Name of the entire armor set piece.
        /// </summary>
        static string _armorPieceName = "Patchwork Torso";

        /// <summary>
        /// Type of the itme.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.PATCHWORK_TORSO;

        /// <summary>
        /// Texture name of the torso.
        /// </summary>
        static string _itemTextureName = "patchwork_torso";

        // Texture names for the torso body parts. This assumes male and female bodies are the same size.
        static string _neckTextureName = null;
        /// <summary>
        /// The ribcage is the only torso part drawn on a male body.
        /// </summary>
        static string _ribcageTextureName = "patchwork_ribcage";
        static string _stomachTextureName = null;

        // Texture names for the torso body parts for female characters.
        static string _femaleNeckTextureName = null;
        /// <summary>
        /// The ribcage is the only torso part drawn on a female body.
        /// </summary>
        static string _femaleRibcageTextureName = "patchwork_ribcage_female";
        static string _femaleStomachTextureName = null;

        #endregion
    }
}
