using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities
{
    abstract class LivingEntity : DynamicEntity
    {
        public LivingEntity(float x, float y, int width, int height)
            : base(x, y, width, height)
        {
        }
    }
}
