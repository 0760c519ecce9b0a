using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Mobs;

namespace SignsOfLife.Entities
{
    class CrystalNug : RiggedMob
    {
        public CrystalNug(string name, int width, int height, float jumpHeight)
            : base(name, width, height, jumpHeight)
        {
        }
    }
}
