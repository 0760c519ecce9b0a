/*
 * Defines the large battery item, passing "battery_nimh_large" to Battery and setting its name,
 * Electrical category, description and inventory type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class LargeBattery : Battery
    {
        public LargeBattery()
            : base("battery_nimh_large")
        {
            Name = "Large Lead-Acid Battery";
            Category = "Electrical";
            Description = "很重的电池，存储了大量电力。如果装备在你MEG工具上，你的最大电力增加75%。";
            NewInventoryItemType = InventoryItemType.LARGE_BATTERY;
        }
    }
}
