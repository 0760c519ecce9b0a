namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// The female upper arms use their own texture, and the skin is drawn under the armor.
    /// </summary>
    class PatchworkArms : ArmArmor
    {
        /// <summary>
        /// Creates a complete patchwork arm object.
        /// </summary>
        public PatchworkArms()
            : base(_textureName, _itemName, _frontUpperArmTextureName,
            _backUpperArmTextureName, _femaleFrontUpperArmTextureName,
            _femaleBackUpperArmTextureName)
        {
            NewInventoryItemType = _itemType;
            // This lets the body skin show in places the patchwork texture does not cover.
            _DrawSkinUnder = true;
        }

        #region Instance Parameters

        /// <summary>
        /// Name of the entire armor set piece.
        /// </summary>
        static string _itemName = "Patchwork Arms";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.PATCHWORK_ARMS;

        /// <summary>
        /// Texture name of the arm.
        /// </summary>
        static string _textureName = "patchwork_arms";

        // Texture names for the arm body parts. This assumes male and female bodies are the same size.
        static string _frontUpperArmTextureName = "patchwork_upperarm";
        /// <summary>
        /// The back arm reuses the front arm's texture.
        /// </summary>
        static string _backUpperArmTextureName = "patchwork_upperarm";

        // Texture names for the arm body parts for female characters.
        static string _femaleFrontUpperArmTextureName = "patchwork_upperarm_female";
        /// <summary>
        /// The female arms use the female texture on both front and back.
        /// </summary>
        static string _femaleBackUpperArmTextureName = "patchwork_upperarm_female";

        #endregion
    }
}
