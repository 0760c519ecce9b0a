namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// Every female part uses its own texture, which is unlike the boot comments below.
    /// </summary>
    class PatchworkBoots : BootArmor
    {
        /// <summary>
        /// Creates a new patchwork boot.
        /// </summary>
        public PatchworkBoots()
            : base(_itemTextureName, _textureName, _femaleTextureName,
            _itemName, _frontLowerlegTextureName, _backLowerlegTextureName,
            _femaleFrontLowerlegTextureName, _femaleBackLowerlegTextureName)
        {
            // Unlock this armor piece.
            NewInventoryItemType = _itemType;
            // This lets the skin show through the gaps in the patchwork.
            _DrawSkinUnder = true;
        }

        #region Instance Parameters

        /// <summary>
        /// Name of the entire armor set piece.
        /// </summary>
        static string _itemName = "Patchwork Boots";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.PATCHWORK_BOOTS;

        /// <summary>
        /// Texture name of the boot.
        /// </summary>
        static string _itemTextureName = "patchwork_boots";

        // Texture names for the boot body parts. Unlike with torsos, this is the same for male and female.
        static string _textureName = "patchwork_boot";
        /// <summary>
        /// This female boot texture is separate from the male one.
        /// </summary>
        static string _femaleTextureName = "patchwork_boot_female";
        static string _frontLowerlegTextureName = "patchwork_lowerleg";
        /// <summary>
        /// The front and back lower legs share one texture.
        /// </summary>
        static string _backLowerlegTextureName = "patchwork_lowerleg";

        // Texture names for the boot body parts for female characters. This assumes male and female bodies
        // require different boots.
        static string _femaleFrontLowerlegTextureName = "patchwork_lowerleg_female";
        /// <summary>
        /// The female lower legs use the female texture on both sides.
        /// </summary>
        static string _femaleBackLowerlegTextureName = "patchwork_lowerleg_female";

        #endregion
    }
}
