/*
 * Arm armor displayed as "Hybrid Arms" that passes an item texture and one upper-arm texture, used
 * for both the front and back arm, with no female-specific names.
 */
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class XeniteArms : ArmArmor
    {
        public XeniteArms()
            : base(_textureName, _itemName, _frontUpperArmTextureName, _backUpperArmTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        /// <summary>
        /// The display name shown to the player, which differs from the class and texture names.
        /// </summary>
        private static string _itemName = "Hybrid Arms";
        private static InventoryItemType _itemType = InventoryItemType.XENITE_ARMS;
        private static string _textureName = "xenite_arms";
        private static string _frontUpperArmTextureName = "xenite_upperarm";
        private static string _backUpperArmTextureName = "xenite_upperarm";
    }
}
