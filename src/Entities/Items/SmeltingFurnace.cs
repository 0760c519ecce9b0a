using System;
using Microsoft.Xna.Framework;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// A furnace that smelts (twice as fast as a campfire) through its refining window; it keeps
    /// smelting while the window is closed.
    /// </summary>
    class SmeltingFurnace : ContainerItem
    {
        public SmeltingFurnace() : base(0, 0, new GUMP_SmeltingFurnace(), ContentHandler.GetItemTextureBounds("smelting_furnace"))
        {
            Name = "Smelting Furnace";
            Description = "A brick furnace hot enough to smelt ore into metal.";
            Category = "furniture";
            NewInventoryItemType = InventoryItemType.SMELTING_FURNACE;
            WorldCursorOverrideType = CursorType.USE;
        }

        protected override void HandlePassedTime(GameTime gameTime, int timePassed)
        {
            base.HandlePassedTime(gameTime, timePassed);
            GUMP_SmeltingFurnace gump = GetContainerUI() as GUMP_SmeltingFurnace;
            if (gump != null && !SpaceGame._hud.IsTempUIElement(gump))
            {
                gump.HandlePassedTime(TimeSpan.FromMilliseconds(timePassed));
            }
        }
    }
}
