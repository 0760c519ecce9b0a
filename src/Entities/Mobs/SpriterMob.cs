using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Spriter;

namespace SignsOfLife.Entities.Mobs
{
    abstract class SpriterMob : RiggedMob
    {
        public SpriterMob(string name, string spriterPath, int width, int height, float jumpHeight = 0f)
            : base(name, width, height, jumpHeight)
        {
        }
    }
}
