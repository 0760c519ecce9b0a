/*
 * Defines a wearable item that equips itself when used. Use does nothing if the item is already in
 * one of the five accessory slots. Otherwise it fills the first empty slot in order 1 to 5,
 * removes the item from its container and flags the equipment to recalculate its effects.
 */
using SignsOfLife.UI.Containers;

namespace SignsOfLife.Entities.Items.Accessories
{
    /// <summary>
    /// A trinket worn in one of the accessory slots; its EquipmentEffects apply while it is
    /// worn. Using it puts it on in the first free slot.
    /// </summary>
    class Accessory : InventoryItem
    {
        /// <summary>
        /// The item starts at position 0, 0, and its texture bounds come from the sprite name.
        /// </summary>
        public Accessory(string itemSpriteName) : base(0, 0, ContentHandler.GetItemTextureBounds(itemSpriteName))
        {
            Category = "accessories";
            CanEquip = true;
            InventoryCursorOverrideType = CursorType.USE;
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
            Entities.Equipment equipment = playerEntity.Equipment;
            // An accessory already worn in any slot is not equipped a second time.
            if (equipment.Accessory1 == this || equipment.Accessory2 == this || equipment.Accessory3 == this || equipment.Accessory4 == this || equipment.Accessory5 == this)
            {
                return;
            }
            // The container is fetched before equipping, and the item is removed from it only once
            // a slot has been set.
            Container container = getContainer();
            // Slots are tried in order, so with slots 1 and 2 filled the item goes into slot 3.
            if (equipment.Accessory1 == null)
            {
                equipment.Accessory1 = this;
            }
            else if (equipment.Accessory2 == null)
            {
                equipment.Accessory2 = this;
            }
            else if (equipment.Accessory3 == null)
            {
                equipment.Accessory3 = this;
            }
            else if (equipment.Accessory4 == null)
            {
                equipment.Accessory4 = this;
            }
            else if (equipment.Accessory5 == null)
            {
                equipment.Accessory5 = this;
            }
            else
            {
                // With all five slots filled, nothing changes and the item stays in its container.
                return;
            }
            if (container != null)
            {
                // The item is removed only if it sits in a container.
                container.RemoveItem(this, true, -1, false);
            }
            // Effects are flagged for recalculation only after a slot has actually been set.
            equipment.CalculateEffects = true;
        }
    }
}
