/*
 * A background object placed on the ground at a fixed scale of 1.0, adding no behavior beyond its
 * base class.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SignsOfLife.Maps;
using SignsOfLife.Tiles;

namespace SignsOfLife.Background
{
    class GroundScatterObject : BackgroundObject
    {
        public GroundScatterObject(Map map, float locX, float locY, Texture2D texture, Rectangle spriteBounds, bool isFlippped, String imageName) 
            : base(map, locX, locY, texture, spriteBounds, 1.0f, isFlippped, imageName)
        {
            
        }
    }
}
