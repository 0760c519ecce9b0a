using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Mobs;

namespace SignsOfLife.Entities
{
    abstract class DugletteBase : RiggedMob
    {
        public DugletteBase(string name, int width, int height, float jumpHeight)
            : base(name, width, height, jumpHeight)
        {
        }
    }
}
