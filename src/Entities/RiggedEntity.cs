using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities
{
    abstract class RiggedEntity : LivingEntity
    {
        public RiggedEntity(int width, int height)
            : this(0f, 0f, width, height)
        {
        }

        public RiggedEntity(float x, float y, int width, int height)
            : base(x, y, width, height)
        {
        }
    }
}
