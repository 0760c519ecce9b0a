using SignsOfLife.Entities.HeldItems;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables
{
    abstract class Throwable : HeldItem
    {
        public Throwable() { }
        public Throwable(string itemSpriteName) : base(itemSpriteName) { }
    }
}
