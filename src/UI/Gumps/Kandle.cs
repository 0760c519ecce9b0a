/*
 * A UI element at the given position that shows the top-left 288 by 314 pixel area of the
 * equipment gump texture.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.UI.Gumps;
namespace SignsOfLife.UI.Gumps
{
    internal class Kandle : UIElement
    {
        //*************************************
        //  Constructors
        //*************************************
        public Kandle(int posX, int posY) : base(posX, posY, ContentHandler.GetTexture("Sprites/Gumps/gump_equipment"), new Rectangle(0, 0, 288, 314))
        {
        }
    }
}
