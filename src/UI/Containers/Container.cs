using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.UI.Containers
{
    abstract class Container : UIElement
    {
        public Container() : base(0, 0) { }
        public Container(int posX, int posY, string configName) : base(posX, posY) { }
        public Container(int posX, int posY, string configName, int dummy) : base(posX, posY) { }
        public Container(int posX, int posY, Texture2D texture, Rectangle spriteBounds) : base(posX, posY, texture, spriteBounds) { }
    }
}
