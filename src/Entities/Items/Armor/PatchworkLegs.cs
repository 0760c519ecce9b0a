namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// The pelvis name is null for both bodies, so the body's own pelvis is drawn and only the
    /// thighs are covered.
    /// </summary>
    class PatchworkLegs : LegArmor
    {
        /// <summary>
        /// Creates a patchwork leg armor object.
        /// </summary>
        public PatchworkLegs()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName,
            _femalePelvisTextureName, _femaleFrontUpperlegTextureName, _femaleBackUpperlegTextureName)
        {
            // Unlock this armor piece.
            NewInventoryItemType = _itemType;
            // This lets the skin show through the patchwork thighs.
            _DrawSkinUnder = true;
        }

        #region Instance Parameters

        /// <summary>
        /// Name of the entire armor set piece.
        /// </summary>
        static string _itemName = "Patchwork Legs";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.PATCHWORK_LEGS;

        /// <summary>
        /// Texture name of the leg.
        /// </summary>
        static string _textureName = "patchwork_legs";

        // Texture names for the leg body parts. This assumes male and female bodies are the same size. Pelvis is not replaced.
        static string _pelvisTextureName = null;
        /// <summary>
        /// The front and back thighs share one texture.
        /// </summary>
        static string _frontUpperlegTextureName = "patchwork_thigh";
        static string _backUpperlegTextureName = "patchwork_thigh";

        // Texture names for the leg body parts for female characters.
        static string _femalePelvisTextureName = null;
        /// <summary>
        /// The female thighs use the female texture on both legs.
        /// </summary>
        static string _femaleFrontUpperlegTextureName = "patchwork_thigh_female";
        static string _femaleBackUpperlegTextureName = "patchwork_thigh_female";

        #endregion
    }
}
