/*
 * Silver glove armor that passes the base an item texture, male and female animation textures, the
 * display name, and male and female forearm textures. In each pair, one name serves both arms.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class SilverGloves : GloveArmor
    {
        /// <summary>
        /// Declared const while the other names are static fields; both can be used in the base
        /// call because constants and static initializers are ready before any instance constructor
        /// runs.
        /// </summary>
        private const string _itemTextureName = "silver_gloves";

        public SilverGloves()
            : base(_itemTextureName, _itemAnimationTextureName, _femaleItemAnimationTextureName,  _armorPieceName, _frontLowerArmTextureName, _backLowerArmTextureName, _femaleFrontLowerArmTextureName, _femaleBackLowerArmTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _armorPieceName = "Silver Gloves";
        private static InventoryItemType _itemType = InventoryItemType.SILVER_GLOVES;
        private static string _itemAnimationTextureName = "silver_hand";
        /// <summary>
        /// Female animation texture used in the slot after the male one in the base call.
        /// </summary>
        private static string _femaleItemAnimationTextureName = "silver_glove_female";
        private static string _frontLowerArmTextureName = "silver_forearm";
        private static string _backLowerArmTextureName = "silver_forearm";
        private static string _femaleFrontLowerArmTextureName = "silver_forearm_female";
        private static string _femaleBackLowerArmTextureName = "silver_forearm_female";
    }
}
