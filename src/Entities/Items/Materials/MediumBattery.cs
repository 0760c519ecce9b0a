/*
 * Defines the medium battery item, passing "battery_nimh_medium" to Battery and setting its name,
 * Electrical category, description and inventory type.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    class MediumBattery:Battery
    {
        public MediumBattery()
            : base("battery_nimh_medium")
        {
            Name = "Medium Lead-Acid Battery";
            Category = "Electrical";
            Description = "相对重的电池，存储了较多的电力。如果装备在你MEG工具上，你的最大电力增加50%。";
            NewInventoryItemType = InventoryItemType.MEDIUM_BATTERY;
        }
    }
}
