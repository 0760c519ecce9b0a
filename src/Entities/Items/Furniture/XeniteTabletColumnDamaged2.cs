/*
 * Declares another damaged variant of the strange column that only sets its key, name, description
 * and XENITE_TABLET_COLUMN_DAMAGED_2 type and disables suction; it has no tablet slot or glow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.Furniture
{
    class XeniteTabletColumnDamaged2 : FurnitureItem
    {
       

        public XeniteTabletColumnDamaged2()
            : base("xenite_tablet_column_damaged2")
        {
            Name = "A strange column";
            Description = "A strange column of unknown purpose.";

            NewInventoryItemType = InventoryItemType.XENITE_TABLET_COLUMN_DAMAGED_2;
            this.SuckableType = SuckableType.NONE;
        }
    }
}
