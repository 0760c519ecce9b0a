using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Mobs;

namespace SignsOfLife.Entities
{
    abstract class MaterialGolem : RiggedMob
    {
        public MaterialGolem(string name)
            : base(name, 40, 60, 8f)
        {
        }
    }
}
