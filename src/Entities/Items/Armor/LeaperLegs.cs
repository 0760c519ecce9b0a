namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// Both bodies share the pelvis and thigh textures.
    /// </summary>
    class LeaperLegs : LegArmor
    {
        /// <summary>
        /// Creates a new leaper leg.
        /// </summary>
        public LeaperLegs()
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
        static string _itemName = "Leaper Legs";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.LEAPER_LEGS;

        /// <summary>
        /// Texture name of the leg.
        /// </summary>
        static string _textureName = "leaper_legs";

        // Texture names for the leg body parts. This assumes male and female bodies are the same size.
        static string _pelvisTextureName = "leaper_pelvis";
        /// <summary>
        /// The front and back thighs share one texture.
        /// </summary>
        static string _frontUpperlegTextureName = "leaper_thigh";
        static string _backUpperlegTextureName = "leaper_thigh";

        // Texture names for the leg body parts for female characters.
        static string _femalePelvisTextureName = "leaper_pelvis";
        /// <summary>
        /// The female parts use the same textures as the male ones.
        /// </summary>
        static string _femaleFrontUpperlegTextureName = "leaper_thigh";
        static string _femaleBackUpperlegTextureName = "leaper_thigh";

        #endregion
    }
}
