/*
 * A plain mutable value holding an integer rectangle and a color; assigning it copies every field.
 */
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets {
    internal struct FancySubSquare {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public Color Color;
    }
}
