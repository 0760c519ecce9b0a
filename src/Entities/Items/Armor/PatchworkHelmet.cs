namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// The female helmet texture is separate from the male one, and the skin is drawn underneath.
    /// </summary>
    class PatchworkHelmet : HelmetArmor
    {
        /// <summary>
        /// Creates a new patchwork helmet.
        /// </summary>
        public PatchworkHelmet()
            : base(_textureName, _femaleTextureName, _itemName)
        {
            // Unlock this armor piece.
            NewInventoryItemType = _itemType;
            // Hair flags are left at their defaults here.
            _DrawSkinUnder = true;
        }

        #region Instance Parameters

        /// <summary>
        /// Name of the entire armor set piece.
        /// </summary>
        static string _itemName = "Patchwork Helmet";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.PATCHWORK_HELMET;

        /// <summary>
        /// Texture name of the helmet.
        /// </summary>
        static string _textureName = "patchwork_helmet";

        /// <summary>
        /// The texture used to render the female body part.
        /// </summary>
        static string _femaleTextureName = "patchwork_helmet_female";

        #endregion
    }
}
