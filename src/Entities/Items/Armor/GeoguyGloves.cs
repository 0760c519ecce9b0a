namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// The glove and forearm textures are the same for both bodies.
    /// </summary>
    class GeoguyGloves : GloveArmor
    {
        /// <summary>
        /// Creates a new geoguy glove.
        /// </summary>
        public GeoguyGloves()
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
        static string _armorPieceName = "Rock Gloves";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.GEOGUY_GLOVES;

        /// <summary>
        /// The texture used as the inventory item.
        /// </summary>
        static string _itemTextureName = "geo_gloves";

        // The texture names for the glove body parts.
        static string _itemAnimationTextureName = "geo_hand";
        /// <summary>
        /// The female hand is set to the same name as the male hand.
        /// </summary>
        static string _femaleItemAnimationTextureName = "geo_hand";

        // The texture names for the lower arm body parts. This assumes male and female bodies are the same size.
        static string _frontLowerArmTextureName = "geo_forearm";
        /// <summary>
        /// The front and back forearms share one texture.
        /// </summary>
        static string _backLowerArmTextureName = "geo_forearm";

        // The texture names for the lower arm body parts for female characters.
        static string _femaleFrontLowerArmTextureName = "geo_forearm";
        /// <summary>
        /// The female forearms use the same texture as the male ones.
        /// </summary>
        static string _femaleBackLowerArmTextureName = "geo_forearm";

        #endregion
    }
}
