
namespace SignsOfLife.Entities.Items.HeldItems.Throwables
{
    abstract class Firecracker : Throwable
    {
        public Firecracker(string itemSpriteName, int numPops) : base(itemSpriteName) { }
    }
}
