/*
 * A simple container drawn from one texture, sized to that texture's full bounds. Its organize and
 * loot-all buttons are turned off. It refuses every drop and ignores items added to
 * sub-containers. MoveWithinBounds is a helper for derived classes: it clamps an item's local
 * position into a rectangle, then hands the item to a sub-container if that container does not
 * already hold it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.UI.Containers
{
    /// <summary>
    /// A gump container that is made via a png or jpg and is just a simple gump.
    /// </summary>
    internal class PrefabGump : Container
    {
        //*************************************
        //  Constructors
        //*************************************
        public PrefabGump(int posX, int posY, Texture2D gumpTexture) : base(posX, posY, gumpTexture, gumpTexture.Bounds)
        {
            HasOrganizeButton = false;
            HasLootAllButton = false;

        }

        //*************************************
        //  Methods
        //*************************************
        public override bool CanDropAt(InventoryItem item, float mouseX, float mouseY)
        {
            // Returning false for every item and mouse position means nothing can be dropped onto
            // this gump.
            return false;
        }

        public override void HandleItemAddedToSubContainer(InventoryItem item, int localX, int localY)
        {

        }

        /// <summary>
        /// Uses the bounds sent to box in the item
        /// </summary>
        protected void MoveWithinBounds(InventoryItem item, Rectangle bounds, SubContainer subContainer)
        {
            //left-right
            if (item.LocalX < bounds.X)
                item.LocalX = bounds.X;
            // Example: bounds X 10, width 100, item width 20 at LocalX 95 gives a right edge of
            // 115, which is past 110, so LocalX becomes 90. An item wider than the bounds is
            // pushed out past the left edge by this second check.
            if (item.LocalX + item.Width > bounds.X + bounds.Width)
                item.LocalX = bounds.X + bounds.Width - item.Width;

            //top-bottom
            if (item.LocalY < bounds.Y)
                item.LocalY = bounds.Y;
            if (item.LocalY + item.Height > bounds.Y + bounds.Height)
                item.LocalY = bounds.Y + bounds.Height - item.Height;

            // The Contains check keeps repeated calls from adding the same item twice. The label
            // is set before the item is added.
            if (subContainer != null && !subContainer.Contents.Contains(item))
            {
                subContainer.Label = "FC";
                subContainer.AddItem(item);
            }

        }

    }

}
