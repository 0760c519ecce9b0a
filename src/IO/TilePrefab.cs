/*
 * Holds a prefab's foreground and background tile grids, plus XML element sequences for its items,
 * static prefabs, living entities, plants and decals. The constructor stores each argument as
 * given. Width and height both come from the foreground grid.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SignsOfLife.GFX;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using Microsoft.Xna.Framework;

namespace SignsOfLife.IO
{
    class TilePrefab
    {
        private Tile[,] _foregroundTiles;
        private Tile[,] _backgroundTiles;
        public IEnumerable<XElement> _itemsXMLData;
        public IEnumerable<XElement> _staticPrefabsXMLData;
        public IEnumerable<XElement> _livingEntitiesXMLData;
        public IEnumerable<XElement> _spriterPlantXMLData;
        public IEnumerable<XElement> _decalTileXMLData;

        public TilePrefab(Tile[,] foregroundTiles, Tile[,] backgroundTiles, IEnumerable<XElement> itemsXMLData, IEnumerable<XElement> staticPrefabsXMLData, IEnumerable<XElement> livingEntitiesXMLData, IEnumerable<XElement> spriterPlantXMLData, IEnumerable<XElement> decalTileXMLData)
        {
            _foregroundTiles = foregroundTiles;
            _backgroundTiles = backgroundTiles;

            // The sequences are stored as passed in. If one is a lazy LINQ query, it is evaluated
            // again each time it is enumerated.
            _itemsXMLData = itemsXMLData;
            _staticPrefabsXMLData = staticPrefabsXMLData;
            _livingEntitiesXMLData = livingEntitiesXMLData;

            _decalTileXMLData = decalTileXMLData;

            _spriterPlantXMLData = spriterPlantXMLData;
        }

        public Tile[,] GetForegroundTiles()
        {
            // The array itself is returned, so changes made by the caller change the prefab's
            // grid.
            return _foregroundTiles;
        }

        public Tile[,] GetBackgroundTiles()
        {
            return _backgroundTiles;
        }

        public int GetWidth()
        {
            // Dimension 1 is the column count and dimension 0 the row count. For example, Tile[10,
            // 20] gives width 20 and height 10.
            return _foregroundTiles.GetLength(1);
        }

        public int GetHeight()
        {
            return _foregroundTiles.GetLength(0);
        }
    }
}
