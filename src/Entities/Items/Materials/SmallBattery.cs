/*
 * Defines the small battery item, passing "battery_nimh_small" to Battery and setting its name,
 * Electrical category, description and inventory type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class SmallBattery:Battery
    {
        public SmallBattery()
            : base("battery_nimh_small")
        {
            Name = "Small Lead-Acid Battery";
            Category = "Electrical";
            Description = "小型电池，存储了一些电力。如果装备在你MEG工具上，你的最大电力增加25%。";
            NewInventoryItemType = InventoryItemType.SMALL_BATTERY;
        }
    }
}
