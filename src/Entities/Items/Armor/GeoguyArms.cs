namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// The same upper-arm texture is used for both arms and both bodies.
    /// </summary>
    class GeoguyArms : ArmArmor
    {
        /// <summary>
        /// Creates a new geoguy arm.
        /// </summary>
        public GeoguyArms()
            : base(_textureName, _itemName, _frontUpperArmTextureName,
            _backUpperArmTextureName, _femaleFrontUpperArmTextureName,
            _femaleBackUpperArmTextureName)
        {
            // Unlock this armor piece.
            NewInventoryItemType = _itemType;
        }

        #region Instance Parameters

        /// <summary>
        /// Name of the entire armor set piece.
        /// </summary>
        static string _itemName = "Rock Arms";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.GEOGUY_ARMS;

        /// <summary>
        /// Texture name of the arm.
        /// </summary>
        static string _textureName = "geo_arms";

        // Texture names for the arm body parts. This assumes male and female bodies are the same size.
        static string _frontUpperArmTextureName = "geo_upperArm";
        /// <summary>
        /// The back arm reuses the front arm's texture.
        /// </summary>
        static string _backUpperArmTextureName = "geo_upperArm";

        // Texture names for the arm body parts for female characters.
        static string _femaleFrontUpperArmTextureName = "geo_upperArm";
        /// <summary>
        /// The female arms use the same texture as the male ones.
        /// </summary>
        static string _femaleBackUpperArmTextureName = "geo_upperArm";

        #endregion
    }
}
