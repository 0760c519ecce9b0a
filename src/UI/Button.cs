/*
 * A UIElement with no behaviour of its own; its constructor passes all arguments unchanged to the
 * base constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.UI
{
    class Button : UIElement
    {
        public Button(int posX, int posY, Texture2D texture, Rectangle spriteBounds, string name, bool draggable, bool permanent)
            : base(posX, posY, texture, spriteBounds, name, draggable, permanent)
        {
        }
    }
}
