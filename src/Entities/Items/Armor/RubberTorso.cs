/*
 * Rubber torso armor that turns its item texture name into a texture rectangle through
 * ContentHandler.GetItemTextureBounds before calling the base.
 */
using SignsOfLife.Entities.Items.HeldItems.Guns;
using SignsOfLife.Entities.NPCs.Aliens;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class RubberTorso : TorsoArmor
    {
        /// <summary>
        /// Uses TorsoArmor's five-argument constructor, which copies these neck, ribcage and
        /// stomach names into the female fields as well, so both genders draw the same rubber
        /// pieces.
        /// </summary>
        public RubberTorso()
            : base(ContentHandler.GetItemTextureBounds(_itemTextureName), _itemName, _neckTextureName, _ribcageTextureName, _stomachTextureName) 
        {
            NewInventoryItemType = _itemType;
        }

        private static string _itemName = "Rubber Torso";
        private static InventoryItemType _itemType = InventoryItemType.RUBBER_TORSO;
        private static string _itemTextureName = "copper_torso";
        private static string _neckTextureName = "rubber_neck";
        private static string _ribcageTextureName = "rubber_ribcage";
        private static string _stomachTextureName = "rubber_stomach";
    }
}
