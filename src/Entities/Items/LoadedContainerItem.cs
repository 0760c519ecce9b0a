using SignsOfLife.UI.Containers;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// A container item defined by mod data: its window is a LuaContainer built from the gump
    /// sprite, item area and close-button position given in the data.
    /// </summary>
    class LoadedContainerItem : ContainerItem
    {
        public string UISpritePath { get; set; }
        public int UIItemBoundsStartX { get; set; }
        public int UIItemBoundsStartY { get; set; }
        public int UIItemBoundsWidth { get; set; }
        public int UIItemBoundsHeight { get; set; }
        public int CloseButtonCenterX { get; set; }
        public int CloseButtonCenterY { get; set; }

        public LoadedContainerItem()
        {
        }

        /// <summary>
        /// Every copy gets a window of its own, set up like the original's.
        /// </summary>
        public override InventoryItem Clone()
        {
            LoadedContainerItem item = (LoadedContainerItem)base.Clone();
            LuaContainer originalGump = GetContainerUI() as LuaContainer;
            LuaContainer containerGump = new LuaContainer();
            containerGump.SetItemBounds(UIItemBoundsStartX, UIItemBoundsStartY, UIItemBoundsWidth, UIItemBoundsHeight);
            containerGump.SetCloseButtonCenter(CloseButtonCenterX, CloseButtonCenterY);
            if (originalGump != null)
            {
                containerGump.SetGump(originalGump.GetGump());
            }
            item.SetContainerUI(containerGump);
            return item;
        }
    }
}
