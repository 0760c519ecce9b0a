namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// Both bodies get the same helmet texture, and this helmet hides both hair and facial hair.
    /// </summary>
    class MiningSuitHelmetMk2 : HelmetArmor
    {
        /// <summary>
        /// Creates a new mk2 mining suit head.
        /// </summary>
        public MiningSuitHelmetMk2()
            : base(_textureName, _femaleTextureName, _itemName)
        {
            // Unlock this armor piece.
            NewInventoryItemType = _itemType;
            // The skin is still drawn under the helmet, so uncovered spots show the body.
            _DrawSkinUnder = true;
            // Hair and facial hair are both hidden, unlike PuncherPlateHelmet, which keeps facial
            // hair visible.
            HidesHair = true;
            HidesFacialHair = true;
        }

        #region Instance Parameters

        /// <summary>
        /// Name of the entire armor set piece.
        /// </summary>
        static string _itemName = "Mining Suit Helmet Mk2";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.MINING_SUIT_HELMET_MK2;

        /// <summary>
        /// Texture name of the helmet.
        /// </summary>
        static string _textureName = "h_mining_helmet";

        /// <summary>
        /// The texture used to render the female body part.
        /// </summary>
        static string _femaleTextureName = "h_mining_helmet";

        #endregion
    }
}
