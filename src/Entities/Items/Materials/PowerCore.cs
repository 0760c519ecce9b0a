/*
 * A non-stackable electrical material built on Battery with the "power_core" sprite, display text
 * and item type.
 */
namespace SignsOfLife.Entities.Items.Materials {
    class PowerCore : Battery {
        public PowerCore() :
            base("power_core") {
            this.Name = "Power Core";
            this.Description = "高科技电池，利用各种高科技技术存储超多的能量。电力核心常用在高科技武器上，如果装备在MEG工具上，它会增加你的最大能量的100%。";
            this.Category = "Electrical";

            this.Stackable = false;

            this.NewInventoryItemType = InventoryItemType.POWER_CORE;
        }
    }
}
