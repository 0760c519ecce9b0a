/*
 * Rubber glove armor that passes the base an item texture, an animation texture, the display name
 * and one forearm texture used for both arms, without female variants.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class RubberGloves : GloveArmor
    {
        public RubberGloves()
            : base(_itemTextureName, _itemAnimationTextureName, _itemName, _frontLowerArmTextureName, _backLowerArmTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Rubber Gloves";
        private static InventoryItemType _itemType = InventoryItemType.RUBBER_GLOVES;
        private static string _itemTextureName = "rubber_gloves";
        /// <summary>
        /// Distinct from _itemTextureName above; the base takes the two as separate arguments, item
        /// texture first.
        /// </summary>
        private static string _itemAnimationTextureName = "rubber_glove";
        private static string _frontLowerArmTextureName = "rubber_forearm";
        private static string _backLowerArmTextureName = "rubber_forearm";
    }
}
