/*
 * Holds one tile coordinate and a percent value as a plain value type. The constructor copies its
 * three arguments into the public fields.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    struct OreScanSquare
    {
        public int TileX;
        public int TileY;
        public double Percent;
        public OreScanSquare(int tileX, int tileY, double percent)
        {
            TileX = tileX;
            TileY = tileY;
            Percent = percent;
        }
    }
}
