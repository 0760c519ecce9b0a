/*
 * Holds a TileBlueprint, the Rectangle it occupies and a list of extension spoke vectors, all set
 * by the constructor. Only blueprint is readonly, and the list is kept by reference rather than
 * copied.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.IO;

namespace SignsOfLife.Generators.Terrain
{
    class Stamp
    {
        /**
         * This class represents a single placement of a schematic.
         */
        public readonly TileBlueprint blueprint;
        public List<Vector2> extensionSpokes;
        public Rectangle rectangle;

        public Stamp(TileBlueprint blueprint, Rectangle rectangle, List<Vector2> extensionSpokes)
        {
            this.rectangle = rectangle;
            this.blueprint = blueprint;
            this.extensionSpokes = extensionSpokes;
        }
    }
}
