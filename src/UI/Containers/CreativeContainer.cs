/*
 * Fills the creative shelf by walking every value of InventoryItemType. Each distinct type is
 * tried once, and types whose item cannot be built are skipped. Only items whose code is in this
 * class are accepted on drop, so the grid can be rearranged but never added to. RemoveItem keeps
 * the grid full. It takes the item out, creates a fresh item of the same type, and moves that item
 * into the grid slot the old one had. The slot is found by its index in _gridContents, so grid
 * order survives repeated withdrawals.
 */
using System;
using System.Collections.Generic;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.UI.Containers
{
    /// <summary>
    /// Creative mode's endless shelf: one of every item type in a grid. Taking an item out puts a
    /// new one of its kind in its place; nothing can be put in.
    /// </summary>
    class CreativeContainer : Container
    {
        private static string configName = "Creative";

        public CreativeContainer() : base(100, 100, configName)
        {
            Name = "Creative";
            HasOrganizeButton = false;
            HasLootAllButton = false;
            AllowShiftItems = false;
            SetSimple(true);
            CanBeSimple = false;

            // Tracks types already tried. Enum.GetValues lists a value once per name, so two names
            // that share a number would otherwise give two copies of the same item.
            HashSet<InventoryItemType> added = new HashSet<InventoryItemType>();
            foreach (InventoryItemType itemType in Enum.GetValues(typeof(InventoryItemType)))
            {
                if (!added.Add(itemType))
                    continue;
                InventoryItem item;
                // A type whose item factory throws is logged with the exception message and left
                // out, so one broken type does not stop the shelf from filling.
                try
                {
                    item = InventoryItemHandler.GetNewItemByItemType(itemType);
                }
                catch (Exception e)
                {
                    Logger.Warn("Creative container skips {0}: {1}", itemType, e.Message);
                    continue;
                }
                // Null results and items hidden from the player never reach the shelf.
                if (item != null && !item.HiddenFromPlayer)
                    AddToContentsSafe(item);
            }
            // The grid is organized once, after every item has been added.
            Organize();
        }

        public override bool CanDropAt(InventoryItem item, float mouseX, float mouseY)
        {
            // Only items already in this container can be dropped, so the player can move shelf
            // items around but cannot put outside items in.
            return item.getContainer() == this;
        }

        public override void RemoveItem(InventoryItem item, bool transmitOverNetwork = true, int itemIndex = -1, bool removingMany = false)
        {
            // The grid position is read before the base removal, while the item is still in the
            // list.
            int gridIndex = _gridContents.IndexOf(item);
            // Network transmission is always passed as false here, whatever the caller gave.
            base.RemoveItem(item, false, itemIndex, removingMany);
            // If no new item of this type can be made, the slot is simply left empty.
            InventoryItem replacement = InventoryItemHandler.GetNewItemByItemType(item.NewInventoryItemType);
            if (replacement == null)
                return;
            AddToContentsSafe(replacement);
            if (gridIndex >= 0)
            {
                // The replacement is removed and then reinserted, so it ends up at the old index
                // whether or not AddToContentsSafe already put it in _gridContents. Math.Min keeps
                // the insert in range: for example, in a list of 4, an old index of 4 inserts at
                // the end.
                _gridContents.Remove(replacement);
                _gridContents.Insert(Math.Min(gridIndex, _gridContents.Count), replacement);
            }
        }
    }
}
