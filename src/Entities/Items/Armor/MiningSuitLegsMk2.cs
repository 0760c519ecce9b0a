namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// Both bodies share the pelvis and thigh textures, and each thigh texture is used on both
    /// legs.
    /// </summary>
    class MiningSuitLegsMk2 : LegArmor
    {
        /// <summary>
        /// Creates a new mk2 mining suit leg.
        /// </summary>
        public MiningSuitLegsMk2()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName,
            _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName)
        {
            // Unlock this armor piece.
            NewInventoryItemType = _itemType;
        }

        #region Instance Parameters

        /// <summary>
        /// Name of the entire armor set piece.
        /// </summary>
        static string _itemName = "Mining Suit Legs Mk2";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.MINING_SUIT_LEGS_MK2;

        /// <summary>
        /// Texture name of the leg.
        /// </summary>
        static string _textureName = "mining_legs";

        // Texture names for the leg body parts. This assumes male and female bodies are the same size.
        static string _pelvisTextureName = "h_mining_pelvis";
        /// <summary>
        /// The front and back thighs share one texture.
        /// </summary>
        static string _frontUpperlegTextureName = "h_mining_thigh";
        static string _backUpperlegTextureName = "h_mining_thigh";

        // Texture names for the leg body parts for female characters.
        static string _femalePelvisTextureName = "h_mining_pelvis";
        /// <summary>
        /// The female parts use the same textures as the male ones.
        /// </summary>
        static string _femaleFrontUpperlegTextureName = "h_mining_thigh";
        static string _femaleBackUpperlegTextureName = "h_mining_thigh";

        #endregion
    }
}
