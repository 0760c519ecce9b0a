namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// The same boot and lower-leg textures are used for both bodies, despite the comment below
    /// that says otherwise.
    /// </summary>
    class MiningSuitBootsMk2 : BootArmor
    {
        /// <summary>
        /// Creates a new mk2 mining suit boot.
        /// </summary>
        public MiningSuitBootsMk2()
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
        static string _itemName = "Mining Suit Boots Mk2";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.MINING_SUIT_BOOTS_MK2;

        /// <summary>
        /// Texture name of the boot.
        /// </summary>
        static string _itemTextureName = "mining_boots";

        // Texture names for the boot body parts. Unlike with torsos, this is the same for male and female.
        static string _textureName = "h_mining_boot";
        /// <summary>
        /// The female boot name is set equal to the male one.
        /// </summary>
        static string _femaleTextureName = "h_mining_boot";
        static string _frontLowerlegTextureName = "h_mining_lowerleg";
        /// <summary>
        /// The front and back lower legs share one texture.
        /// </summary>
        static string _backLowerlegTextureName = "h_mining_lowerleg";

        // Texture names for the boot body parts for female characters. This assumes male and female bodies
        // require different boots.
        static string _femaleFrontLowerlegTextureName = "h_mining_lowerleg";
        /// <summary>
        /// The female lower legs use the same texture as the male ones.
        /// </summary>
        static string _femaleBackLowerlegTextureName = "h_mining_lowerleg";

        #endregion
    }
}
