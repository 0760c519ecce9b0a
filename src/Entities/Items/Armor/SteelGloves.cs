/*
 * Steel glove armor that passes the base an item texture, male and female animation textures, the
 * display name, and male and female forearm textures. In each pair, one name serves both arms.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class SteelGloves : GloveArmor
    {
        /// <summary>
        /// Const item texture name; the animation and forearm names are static fields, and all are
        /// ready before the constructor's base call.
        /// </summary>
        private const string _itemTextureName = "steel_gloves";

        public SteelGloves()
            : base(_itemTextureName, _itemAnimationTextureName, _femaleItemAnimationTextureName,  _armorPieceName, _frontLowerArmTextureName, _backLowerArmTextureName, _femaleFrontLowerArmTextureName, _femaleBackLowerArmTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _armorPieceName = "Steel Gloves";
        private static InventoryItemType _itemType = InventoryItemType.STEEL_GLOVES;
        /// <summary>
        /// Male animation texture; its female counterpart below is passed right after it.
        /// </summary>
        private static string _itemAnimationTextureName = "steel_hand";
        private static string _femaleItemAnimationTextureName = "steel_glove_female";
        private static string _frontLowerArmTextureName = "steel_forearm";
        private static string _backLowerArmTextureName = "steel_forearm";
        private static string _femaleFrontLowerArmTextureName = "steel_forearm_female";
        private static string _femaleBackLowerArmTextureName = "steel_forearm_female";
    }
}
