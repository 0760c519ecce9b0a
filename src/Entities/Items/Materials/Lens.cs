/*
 * Base for the MEG lens items, where each subclass passes its sprite name and sets its own name
 * and type.
 */
using System.Linq;

namespace SignsOfLife.Entities.Items.Materials
{
    class Lens : InventoryItem
    {
        public Lens(string spriteName)
            : base(0, 0, ContentHandler.GetItemTextureBounds(spriteName))
        {
            Category = "MEG Equipment";
            
            this.InventoryCursorOverrideType = CursorType.EQUIP_ARMOR;
        }

        /// <summary>
        /// Only acts on an item that is out of the world and used by the local player. The lens is
        /// equipped through the HUD's MEG gump, then removed from the container that was looked up
        /// before equipping.
        /// </summary>
        public override void Use(PlayerEntity playerEntity)
        {
            if (IsInWorld == false)
            {
                if (playerEntity == SpaceGame._playerEntity)
                {
                    UI.Containers.Container container = this.getContainer();

                    SpaceGame._hud._gumpMEG.Equip(playerEntity, this);

                    // Remove from current location
                    if (container != null)
                    {
                        container.RemoveItem(this, true);
                    }
                }
            }
        }
    }
}
