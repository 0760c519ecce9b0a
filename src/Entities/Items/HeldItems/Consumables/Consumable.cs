using SignsOfLife.Entities.HeldItems;

namespace SignsOfLife.Entities.Items.HeldItems.Consumables
{
    abstract class Consumable : HeldItem
    {
        public Consumable() { }
        public Consumable(string itemSpriteName, float fullnessRequired) : base(itemSpriteName) { }
    }
}
