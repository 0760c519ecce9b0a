using System;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Flora
{
    /// <summary>
    /// An item hanging from a plant's bone: which item, and its offset and turn from the bone.
    /// Kept until the item is in the world to attach it again.
    /// </summary>
    class AttachedItemData
    {
        public AttachedItemData(Guid inventoryItemGuid, Vector2 diffPos, float diffAngle, string boneName)
        {
            InventoryItemGuid = inventoryItemGuid;
            DiffPos = diffPos;
            DiffAngle = diffAngle;
            BoneName = boneName;
        }

        public Guid InventoryItemGuid { get; set; }

        public Vector2 DiffPos { get; set; }

        public float DiffAngle { get; set; }

        public string BoneName { get; set; }
    }
}
