/*
 * Extends ITile with a settable climb animation name.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Tiles
{
    internal interface IClimbableTile : ITile
    {
        string ClimbAnimationName { get; set; }
    }
}
