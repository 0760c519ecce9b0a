
namespace SignsOfLife.Entities.Items.HeldItems.Consumables.Potions
{
    abstract class ConsumablePotion : Consumable
    {
        public ConsumablePotion(string itemSpriteName, float fullnessRequired) : base(itemSpriteName, fullnessRequired) { }
    }
}
