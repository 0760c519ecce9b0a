/*
 * Reads a prefab's tile size from an XML file. It takes TileWidth and TileHeight from the first
 * Schematic element, parsed with invariant culture. A missing file returns the TilePrefabData as
 * constructed, and a file with no Schematic element sets both sizes to 0.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System;
using System.IO;
using System.Globalization;
using TerrainGeneratorShared.WorldGenPasses;
using Microsoft.Xna.Framework.Input;
using TerrainGeneratorShared.Prefabs;

namespace TerrainGeneratorShared.XML
{
  class XMLHandler
  {

    public static TilePrefabData LoadTilePrefabData(string path)
    {
      var data = new TilePrefabData();

      if (System.IO.File.Exists(path))
      {
        IEnumerable<XElement> fileXml = System.Xml.Linq.XDocument.Load(path).Descendants("Schematic");
        int tileWidth = 0;
        int tileHeight = 0;
        foreach (var xml in fileXml)
        {
          // A missing attribute throws NullReferenceException, and a non-integer value throws
          // FormatException.
          tileWidth = int.Parse(xml.Attribute("TileWidth").Value, CultureInfo.InvariantCulture);
          tileHeight = int.Parse(xml.Attribute("TileHeight").Value, CultureInfo.InvariantCulture);
          // Only the first Schematic element is read.
          break;
        }

        data.TileWidth = tileWidth;
        data.TileHeight = tileHeight;
      }

      return data;
    }
  }
}
