namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// The glove, forearm and female variants all reuse one texture each.
    /// </summary>
    class MiningSuitGlovesMk2 : GloveArmor
    {
        /// <summary>
        /// Creates a new mk2 mining suit glove.
        /// </summary>
        public MiningSuitGlovesMk2()
            : base(_itemTextureName, _itemAnimationTextureName, _femaleItemAnimationTextureName, _armorPieceName,
            _frontLowerArmTextureName, _backLowerArmTextureName, _femaleFrontLowerArmTextureName, _femaleBackLowerArmTextureName)
        {
            // Unlock this armor piece.
            NewInventoryItemType = _itemType;
        }

        #region Instance Parameters

        /// <summary>
        /// Name of the entire armor set piece.
        /// </summary>
        static string _armorPieceName = "Mining Suit Gloves Mk2";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.MINING_SUIT_GLOVES_MK2;

        /// <summary>
        /// The texture used as the inventory item.
        /// </summary>
        static string _itemTextureName = "mining_gloves";

        // The texture names for the glove body parts.
        static string _itemAnimationTextureName = "h_mining_glove";
        /// <summary>
        /// The female glove name is set equal to the male one.
        /// </summary>
        static string _femaleItemAnimationTextureName = "h_mining_glove";

        // The texture names for the lower arm body parts. This assumes male and female bodies are the same size.
        static string _frontLowerArmTextureName = "h_mining_forearm";
        /// <summary>
        /// The front and back forearms share one texture.
        /// </summary>
        static string _backLowerArmTextureName = "h_mining_forearm";

        // The texture names for the lower arm body parts for female characters.
        static string _femaleFrontLowerArmTextureName = "h_mining_forearm";
        /// <summary>
        /// The female forearms use the same texture as the male ones.
        /// </summary>
        static string _femaleBackLowerArmTextureName = "h_mining_forearm";

        #endregion
    }
}
