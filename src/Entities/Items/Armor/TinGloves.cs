/*
 * Tin glove armor that passes the base an item texture, male and female animation textures, the
 * display name, and male and female forearm textures. In each pair, one name serves both arms.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class TinGloves : GloveArmor
    {
        /// <summary>
        /// Const while the other names are static fields; all of them are available to the base
        /// call.
        /// </summary>
        private const string _itemTextureName = "tin_gloves";

        public TinGloves()
            : base(_itemTextureName, _itemAnimationTextureName, _femaleItemAnimationTextureName, _armorPieceName, _frontLowerArmTextureName, _backLowerArmTextureName, _femaleFrontLowerArmTextureName, _femaleBackLowerArmTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _armorPieceName = "Tin Gloves";
        private static InventoryItemType _itemType = InventoryItemType.TIN_GLOVES;
        /// <summary>
        /// Male animation texture, passed just before the female one in the base call.
        /// </summary>
        private static string _itemAnimationTextureName = "tin_glove";
        private static string _femaleItemAnimationTextureName = "tin_glove_female";
        private static string _frontLowerArmTextureName = "tin_forearm";
        private static string _backLowerArmTextureName = "tin_forearm";
        private static string _femaleFrontLowerArmTextureName = "tin_forearm_female";
        private static string _femaleBackLowerArmTextureName = "tin_forearm_female";
    }
}
