
namespace SignsOfLife.Entities.Items.HeldItems.Throwables
{
    abstract class SqueakToy : Throwable
    {
        public SqueakToy(string itemSpriteName) : base(itemSpriteName) { }
    }
}
