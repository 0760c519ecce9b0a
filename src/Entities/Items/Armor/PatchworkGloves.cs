namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// The female glove and forearms use their own textures.
    /// </summary>
    class PatchworkGloves : GloveArmor
    {
        /// <summary>
        /// Creates a patchwork glove armor object.
        /// </summary>
        public PatchworkGloves()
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
        const string _armorPieceName = "Patchwork Gloves";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        const InventoryItemType _itemType = InventoryItemType.PATCHWORK_GLOVES;

        /// <summary>
        /// The texture used as the inventory item.
        /// </summary>
        const string _itemTextureName = "patchwork_gloves";

        // The texture names for the glove body parts.
        const string _itemAnimationTextureName = "patchwork_gloves";
        /// <summary>
        /// The female glove uses a texture from a different set; that is how it stands in the code.
        /// </summary>
        const string _femaleItemAnimationTextureName = "plated_hide_glove_female";

        // The texture names for the lower arm body parts. This assumes male and female bodies are the same size.
        static string _frontLowerArmTextureName = "patchwork_forearm";
        /// <summary>
        /// The front and back forearms share one texture.
        /// </summary>
        static string _backLowerArmTextureName = "patchwork_forearm";

        // The texture names for the lower arm body parts for female characters.
        static string _femaleFrontLowerArmTextureName = "patchwork_forearm_female";
        /// <summary>
        /// The female forearms use the female texture on both sides.
        /// </summary>
        static string _femaleBackLowerArmTextureName = "patchwork_forearm_female";

        #endregion
    }
}
