/*
 * Rubber arm armor that gives the base ArmArmor a display name, an item texture and one upper-arm
 * texture used for both the front and back arm, with no female-specific names.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class RubberArms : ArmArmor
    {
        public RubberArms()
            : base(_textureName, _itemName, _frontUpperArmTextureName, _backUpperArmTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        /// <summary>
        /// Static initializers run before the first instance is constructed, so the base call above
        /// can read these fields even though they are declared below it.
        /// </summary>
        private static string _itemName = "Rubber Arms";
        private static InventoryItemType _itemType = InventoryItemType.RUBBER_ARMS;
        private static string _textureName = "copper_arms";
        private static string _frontUpperArmTextureName = "rubber_upperarm";
        private static string _backUpperArmTextureName = "rubber_upperarm";
    }
}
