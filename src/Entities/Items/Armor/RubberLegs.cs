/*
 * Rubber leg armor that passes the base an item texture, the display name, a pelvis texture and
 * one thigh texture used for both the front and back leg.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class RubberLegs : LegArmor
    {
        public RubberLegs()
            : base(_textureName, _itemName, _pelvisTextureName, _frontUpperlegTextureName, _backUpperlegTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Rubber Legs";
        private static InventoryItemType _itemType = InventoryItemType.RUBBER_LEGS;
        private static string _textureName = "copper_legs";
        /// <summary>
        /// Only one pelvis and thigh set is passed, so no female-specific leg textures are given.
        /// </summary>
        private static string _pelvisTextureName = "rubber_pelvis";
        private static string _frontUpperlegTextureName = "rubber_thigh";
        private static string _backUpperlegTextureName = "rubber_thigh";
    }
}
