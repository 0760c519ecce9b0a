/*
 * Pairs a tile with its location so both travel as one object.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Maps
{
    internal class TileAndLoc
    {
        public Tile Tile;
        public IntPoint Loc;

        public TileAndLoc(Tile tile, IntPoint loc)
        {
            Tile = tile;
            Loc = loc;
        }
    }
}
