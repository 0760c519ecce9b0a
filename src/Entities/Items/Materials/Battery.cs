/*
 * Inventory battery that stacks in the Electrical category and shows the equip-armor cursor. Using
 * it from a container equips it into the HUD's _gumpMEG and then takes it out of that container.
 */
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.Entities.Items.Materials
{
    class Battery : InventoryItem
    {
        public Battery(string spriteName)
            : base(0, 0, ContentHandler.GetItemTextureBounds(spriteName))
        {
            this.Category = "Electrical";
            this.Stackable = true;

            this.InventoryCursorOverrideType = CursorType.EQUIP_ARMOR;
        }

        public override void Use(PlayerEntity playerEntity)
        {
            // Nothing happens unless the user is the game's own player entity and the item is not
            // lying in the world.
            if (!this.IsInWorld && playerEntity == SpaceGame._playerEntity)
            {
                Container parentContainer = this.getContainer();

                // A battery held in a power socket is left where it is when used.
                if(!(parentContainer is GUMP_PowerSocket))
                {
                    SpaceGame._hud._gumpMEG.Equip(playerEntity, this);

                    // An item with no container is equipped without any removal step.
                    if (parentContainer != null)
                    {
                        parentContainer.RemoveItem(this, true);
                    }
                }
            }
        }
    }
}
