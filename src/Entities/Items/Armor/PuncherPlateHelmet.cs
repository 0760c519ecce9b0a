namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// This uses the two-argument base constructor, with no separate female texture name.
    /// </summary>
    class PuncherPlateHelmet : HelmetArmor
    {
        /// <summary>
        /// Creates a new puncher plate helmet.
        /// </summary>
        public PuncherPlateHelmet()
            : base(_textureName, _itemName)
        {
            // Unlock this armor piece.
            NewInventoryItemType = _itemType;
            // The skin is drawn underneath, and hair is hidden while facial hair stays visible.
            _DrawSkinUnder = true;
            HidesHair = true;
            // This is set to false on purpose, so facial hair still shows under this helmet.
            HidesFacialHair = false;
        }

        #region Instance Parameters

        /// <summary>
        /// Name of the entire armor set piece.
        /// </summary>
        static string _itemName = "Puncher Plate Helmet";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.PUNCHER_PLATE_HELMET;

        /// <summary>
        /// Texture name of the helmet.
        /// </summary>
        static string _textureName = "puncher_plate_hemlet";

        #endregion
    }
}
