/*
 * Stamps a loaded tile prefab into a live map in three passes: the tile cells, then the items
 * stored as XML, then the static prefabs stored as XML, all offset from one top-left tile. Tile
 * columns and static prefab columns wrap around the map's width, while rows that fall outside the
 * map are dropped. The notifyNetwork flag goes to each foreground tile write and also picks which
 * map call adds each item.
 */
using System.Globalization;
using System.Xml.Linq;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

namespace SignsOfLife.IO
{
    /// <summary>
    /// Stamps tile prefabs (schematics) into a map.
    /// </summary>
    static class NewSaveHandler
    {
        /// <summary>
        /// Writes the prefab's tiles with their top-left corner at the given tile, wrapping across
        /// the map's left and right edges; cells the prefab leaves unset (id 999) keep the map's
        /// tile. The schematic's items and static prefabs are placed relative to the same corner.
        /// </summary>
        public static void PasteSchematic(Map map, int startTileX, int startTileY, TilePrefab tilePrefab, bool pasteBackground, bool notifyNetwork)
        {
            // Both grids are indexed [row, col]. The background grid may be null, and the inner
            // loop checks for that before reading it.
            Tile[,] foregroundTiles = tilePrefab.GetForegroundTiles();
            Tile[,] backgroundTiles = tilePrefab.GetBackgroundTiles();
            for (int row = 0; row < tilePrefab.GetHeight(); row++)
            {
                int tileY = startTileY + row;
                // Rows above or below the map are skipped whole, while columns wrap. A prefab
                // placed at tile Y -2 loses its first two rows.
                if (tileY < 0 || tileY >= map.GetNumRows())
                    continue;

                for (int col = 0; col < tilePrefab.GetWidth(); col++)
                {
                    // Wraps the column into the map's width, so a prefab that reaches past the
                    // right edge continues at the left.
                    int tileX = MathUtils.LoopInt(map.GetNumCols(), startTileX + col);
                    if (!IsUnset(foregroundTiles[row, col]))
                        map.SetTile(tileX, tileY, foregroundTiles[row, col], notifyNetwork);
                    // Background cells are written only when asked for and when the prefab has a
                    // background grid. They go through SetPermanentBackgroundTileUnsafe, which
                    // takes no network flag.
                    if (pasteBackground && backgroundTiles != null && !IsUnset(backgroundTiles[row, col]))
                        map.SetPermanentBackgroundTileUnsafe(tileX, tileY, backgroundTiles[row, col]);
                }
            }

            if (tilePrefab._itemsXMLData != null)
            {
                foreach (XElement itemElement in tilePrefab._itemsXMLData)
                {
                    InventoryItem item = Serializer.ReadItem(itemElement);
                    if (item == null)
                        continue;

                    // Each pasted item gets a fresh Guid, so pasting the same schematic twice
                    // gives items with distinct Guids.
                    item.InventoryItemGuid = System.Guid.NewGuid();
                    // Item positions are pixels from the prefab's corner, at 32 per tile, so a
                    // paste at tile X 10 adds 320 to X.
                    item.X += startTileX * 32;
                    item.Y += startTileY * 32;
                    if (notifyNetwork)
                        map.ManagedAddItem(item);
                    else
                        map.ForceAddItem(item);
                }
            }

            if (tilePrefab._staticPrefabsXMLData == null)
                return;

            foreach (XElement prefabElement in tilePrefab._staticPrefabsXMLData)
            {
                // An unknown type yields null and the element is skipped. A missing or non-numeric
                // attribute throws out of the paste.
                StaticPrefab staticPrefab = StaticPrefab.GetNewStaticPrefabByStaticPrefabType((StaticPrefabType)int.Parse(prefabElement.Attribute("StaticPrefabTypeID").Value, CultureInfo.InvariantCulture));
                if (staticPrefab == null)
                    continue;

                // Start tiles are stored relative to the prefab corner, in tiles rather than
                // pixels.
                int tileX = startTileX + int.Parse(prefabElement.Attribute("StartTileX").Value, CultureInfo.InvariantCulture);
                int tileY = startTileY + int.Parse(prefabElement.Attribute("StartTileY").Value, CultureInfo.InvariantCulture);
                staticPrefab.ReadXMLAttributes(prefabElement);
                staticPrefab.ReadXMLElements(prefabElement);
                map.AddStaticPrefab(staticPrefab, new IntPoint(MathUtils.LoopInt(map.GetNumCols(), tileX), tileY));
            }
        }

        private static bool IsUnset(Tile tile)
        {
            return tile.Equals(SpaceGame.DummyTile);
        }
    }
}
