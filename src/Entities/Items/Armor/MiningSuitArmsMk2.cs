using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// The same upper-arm texture is used for the front arm, the back arm and both bodies.
    /// </summary>
    class MiningSuitArmsMk2 : ArmArmor
    {
        /// <summary>
        /// Creates a new mk2 mining suit arm.
        /// </summary>
        public MiningSuitArmsMk2()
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
        static string _itemName = "Mining Suit Arms Mk2";

        /// <summary>
        /// The type of /this/ piece of armor.
        /// </summary>
        static InventoryItemType _itemType = InventoryItemType.MINING_SUIT_ARMS_MK2;

        /// <summary>
        /// Texture name of the arm.
        /// </summary>
        static string _textureName = "mining_arms";

        // Texture names for the arm body parts. This assumes male and female bodies are the same size.
        static string _frontUpperArmTextureName = "h_mining_upperarm";
        /// <summary>
        /// The back arm reuses the front arm's texture.
        /// </summary>
        static string _backUpperArmTextureName = "h_mining_upperarm";

        // Texture names for the arm body parts for female characters.
        static string _femaleFrontUpperArmTextureName = "h_mining_upperarm";
        /// <summary>
        /// The female names are set equal to the male ones, so arms draw the same on both bodies.
        /// </summary>
        static string _femaleBackUpperArmTextureName = "h_mining_upperarm";

        #endregion
    }
}
