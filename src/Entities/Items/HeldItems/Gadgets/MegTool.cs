using Microsoft.Xna.Framework;
using SignsOfLife.Entities.HeldItems;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    /// <summary>
    /// A tool built into the MEG: a key item that cannot be deleted, worked from the wrist.
    /// </summary>
    class MegTool : HeldItem
    {
        public MegTool(string itemName, string name, string description, InventoryItemType inventoryItemType) : base(itemName)
        {
            Name = name;
            Description = description;
            Category = "tools";
            NewInventoryItemType = inventoryItemType;
            IsKeyItem = true;
            CanDelete = false;
        }

        protected static Vector2 GetWristPosition(PlayerEntity playerEntity)
        {
            return playerEntity._laserGlobalCenter == Vector2.Zero ? playerEntity.CurGlobalCenter : playerEntity._laserGlobalCenter;
        }
    }
}
