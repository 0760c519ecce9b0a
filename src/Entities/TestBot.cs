using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Mobs;

namespace SignsOfLife.Entities
{
    abstract class TestBot : RiggedMob
    {
        public TestBot(string name, int width, int height, float jumpHeight)
            : base(name, width, height, jumpHeight)
        {
        }
    }
}
