namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// The female torso parts use their own textures, unlike the other Mk2 pieces.
    /// </summary>
    class MiningSuitTorsoMk2 : TorsoArmor
    {
        /// <summary>
        /// Creates a mk2 mining suit torso.
        /// </summary>
        public MiningSuitTorsoMk2()
            : base(ContentHandler.GetItemTextureBounds(_itemTextureName),
            _armorPieceName, _neckTextureName, _ribcageTextureName, _stomachTextureName,
            _femaleNeckTextureName, _femaleRibcageTextureName, _femaleStomachTextureName)
        {
            // Unlock this armor piece.
            NewInventoryItemType = _itemType;
        }

        #region Instance Parameters

        /// <summary>
        /// Name of the entire armor set piece.
        /// </summary>
        static string _armorPieceName = "Mining Suit Torso Mk2";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.MINING_SUIT_TORSO_MK2;

        /// <summary>
        /// Texture name of the torso.
        /// </summary>
        static string _itemTextureName = "mining_torso";

        // Texture names for the torso body parts. This assumes male and female bodies are the same size.
        static string _neckTextureName = "h_mining_neck";
        /// <summary>
        /// All three male torso parts are set, so every torso bone is covered.
        /// </summary>
        static string _ribcageTextureName = "h_mining_ribcage";
        static string _stomachTextureName = "h_mining_stomach";

        // Texture names for the torso body parts for female characters.
        static string _femaleNeckTextureName = "hephaestus_mining_neck_female";
        /// <summary>
        /// The female torso names differ from the male ones, so a typo in either one only breaks
        /// that body.
        /// </summary>
        static string _femaleRibcageTextureName = "hephaestus_mining_ribcage_female";
        static string _femaleStomachTextureName = "hephaestus_mining_stomach_female";

        #endregion
    }
}
