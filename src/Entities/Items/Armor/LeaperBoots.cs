namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// Boot and lower-leg textures are shared by both bodies.
    /// </summary>
    class LeaperBoots : BootArmor
    {
        /// <summary>
        /// Creates a new leaper boot.
        /// </summary>
        public LeaperBoots()
            : base(_itemTextureName, _textureName, _femaleTextureName,
            _itemName, _frontLowerlegTextureName, _backLowerlegTextureName,
            _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName)
        {
            // Unlock this armor piece.
            NewInventoryItemType = _itemType;
        }

        #region Instance Parameters

        /// <summary>
        /// Name of the entire armor set piece.
        /// </summary>
        static string _itemName = "Leaper Boots";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.LEAPER_BOOTS;

        /// <summary>
        /// Texture name of the boot.
        /// </summary>
        static string _itemTextureName = "leaper_boots";

        // Texture names for the boot body parts. Unlike with torsos, this is the same for male and female.
        static string _textureName = "leaper_boot";
        /// <summary>
        /// The female boot name is set equal to the male one.
        /// </summary>
        static string _femaleTextureName = "leaper_boot";
        static string _frontLowerlegTextureName = "leaper_lowerleg";
        /// <summary>
        /// The front and back lower legs share one texture.
        /// </summary>
        static string _backLowerlegTextureName = "leaper_lowerleg";

        // Texture names for the boot body parts for female characters. This assumes male and female bodies
        // require different boots.
        static string _femaleFrontLowerlegTextureName = "leaper_lowerleg";
        /// <summary>
        /// The female lower legs use the same texture as the male ones.
        /// </summary>
        static string _femaleBackLowerlegTextureName = "leaper_lowerleg";

        #endregion
    }
}
