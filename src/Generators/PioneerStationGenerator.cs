/*
 * Defines a generator type with a constructor, LoadContent and Generate. As shown, none of them
 * reads or writes any state, so creating one or calling them has no effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.Generators
{
    class PioneerStationGenerator
    {
        public PioneerStationGenerator()
        {

        }

        public void LoadContent()
        {
        }

        public void Generate()
        {
        }
    }
}
