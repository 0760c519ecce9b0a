// Stands in for TiledSharp's TmxMap: reads a Tiled .tmx map (size, tilesets, tile layers in csv, xml or base64
// with gzip/zlib, object groups and properties) for the /LOADTMX schematic loader.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace TiledSharp
{
    public interface ITmxElement
    {
        string Name { get; }
    }

    public class TmxList<T> : KeyedCollection<string, T> where T : ITmxElement
    {
        private int _unnamed;

        protected override string GetKeyForItem(T item)
        {
            return item.Name;
        }

        public new void Add(T item)
        {
            // Tiled allows repeated names; later ones get a numbered key so all stay reachable by index.
            if (item.Name == null || Contains(item.Name))
            {
                Items.Add(item);
                Dictionary?.Add((item.Name ?? "") + "_" + (_unnamed++), item);
                return;
            }
            base.Add(item);
        }
    }

    public class PropertyDict : Dictionary<string, string>
    {
        public PropertyDict(XElement xmlProp)
        {
            if (xmlProp == null)
            {
                return;
            }
            foreach (XElement p in xmlProp.Elements("property"))
            {
                this[(string)p.Attribute("name")] = (string)p.Attribute("value") ?? p.Value;
            }
        }
    }

    public class TmxMap
    {
        public string Version { get; private set; }
        public string Orientation { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int TileWidth { get; private set; }
        public int TileHeight { get; private set; }
        public PropertyDict Properties { get; private set; }
        public TmxList<TmxTileset> Tilesets { get; private set; }
        public TmxList<TmxLayer> Layers { get; private set; }
        public TmxList<TmxObjectGroup> ObjectGroups { get; private set; }

        public TmxMap(string filename)
        {
            string path = filename;
            if (!File.Exists(path) && File.Exists(path + ".tmx"))
            {
                path += ".tmx";
            }
            XElement xMap = XDocument.Load(path).Element("map");
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));

            Version = (string)xMap.Attribute("version");
            Orientation = (string)xMap.Attribute("orientation");
            Width = (int)xMap.Attribute("width");
            Height = (int)xMap.Attribute("height");
            TileWidth = (int)xMap.Attribute("tilewidth");
            TileHeight = (int)xMap.Attribute("tileheight");
            Properties = new PropertyDict(xMap.Element("properties"));

            Tilesets = new TmxList<TmxTileset>();
            foreach (XElement e in xMap.Elements("tileset"))
            {
                Tilesets.Add(new TmxTileset(e, directory));
            }
            Layers = new TmxList<TmxLayer>();
            foreach (XElement e in xMap.Elements("layer"))
            {
                Layers.Add(new TmxLayer(e, Width, Height));
            }
            ObjectGroups = new TmxList<TmxObjectGroup>();
            foreach (XElement e in xMap.Elements("objectgroup"))
            {
                ObjectGroups.Add(new TmxObjectGroup(e));
            }
        }
    }

    public class TmxTileset : ITmxElement
    {
        public string Name { get; private set; }
        public int FirstGid { get; private set; }
        public int TileWidth { get; private set; }
        public int TileHeight { get; private set; }
        public int? TileCount { get; private set; }
        public int? Columns { get; private set; }
        public string ImageSource { get; private set; }
        public PropertyDict Properties { get; private set; }

        public TmxTileset(XElement xTileset, string directory)
        {
            FirstGid = (int?)xTileset.Attribute("firstgid") ?? 1;
            string source = (string)xTileset.Attribute("source");
            if (source != null)
            {
                // An external .tsx holds the rest of the tileset.
                xTileset = XDocument.Load(Path.Combine(directory, source)).Element("tileset");
            }
            Name = (string)xTileset.Attribute("name");
            TileWidth = (int?)xTileset.Attribute("tilewidth") ?? 0;
            TileHeight = (int?)xTileset.Attribute("tileheight") ?? 0;
            TileCount = (int?)xTileset.Attribute("tilecount");
            Columns = (int?)xTileset.Attribute("columns");
            XElement image = xTileset.Element("image");
            // This stub keeps the image only as its source string, while TiledSharp exposes it as
            // a TmxImage through Image.
            ImageSource = image == null ? null : (string)image.Attribute("source");
            Properties = new PropertyDict(xTileset.Element("properties"));
        }
    }

    public class TmxLayerTile
    {
        private const uint FLIPPED_HORIZONTALLY_FLAG = 0x80000000;
        private const uint FLIPPED_VERTICALLY_FLAG = 0x40000000;
        private const uint FLIPPED_DIAGONALLY_FLAG = 0x20000000;

        public int Gid { get; private set; }
        public int X { get; private set; }
        public int Y { get; private set; }
        public bool HorizontalFlip { get; private set; }
        public bool VerticalFlip { get; private set; }
        public bool DiagonalFlip { get; private set; }

        public TmxLayerTile(uint id, int x, int y)
        {
            X = x;
            Y = y;
            HorizontalFlip = (id & FLIPPED_HORIZONTALLY_FLAG) != 0;
            VerticalFlip = (id & FLIPPED_VERTICALLY_FLAG) != 0;
            DiagonalFlip = (id & FLIPPED_DIAGONALLY_FLAG) != 0;
            Gid = (int)(id & ~(FLIPPED_HORIZONTALLY_FLAG | FLIPPED_VERTICALLY_FLAG | FLIPPED_DIAGONALLY_FLAG));
        }
    }

    public class TmxLayer : ITmxElement
    {
        public string Name { get; private set; }
        public double Opacity { get; private set; }
        public bool Visible { get; private set; }
        public Collection<TmxLayerTile> Tiles { get; private set; }
        public PropertyDict Properties { get; private set; }

        public TmxLayer(XElement xLayer, int width, int height)
        {
            Name = (string)xLayer.Attribute("name");
            Opacity = (double?)xLayer.Attribute("opacity") ?? 1.0;
            Visible = ((int?)xLayer.Attribute("visible") ?? 1) != 0;
            Properties = new PropertyDict(xLayer.Element("properties"));

            XElement xData = xLayer.Element("data");
            string encoding = (string)xData.Attribute("encoding");
            List<uint> gids = new List<uint>();
            // Any encoding other than csv or base64 is read here as tile elements, so an unknown
            // value gives an empty layer, whereas TiledSharp throws for an encoding it does not
            // know.
            if (encoding == "csv")
            {
                foreach (string s in xData.Value.Split(new[] { ',', '\n', '\r', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    gids.Add(uint.Parse(s, CultureInfo.InvariantCulture));
                }
            }
            else if (encoding == "base64")
            {
                Stream stream = new MemoryStream(Convert.FromBase64String(xData.Value.Trim()));
                string compression = (string)xData.Attribute("compression");
                if (compression == "gzip")
                {
                    stream = new GZipStream(stream, CompressionMode.Decompress);
                }
                else if (compression == "zlib")
                {
                    stream = new ZLibStream(stream, CompressionMode.Decompress);
                }
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    for (int i = 0; i < width * height; i++)
                    {
                        gids.Add(reader.ReadUInt32());
                    }
                }
            }
            else
            {
                foreach (XElement t in xData.Elements("tile"))
                {
                    gids.Add((uint?)t.Attribute("gid") ?? 0);
                }
            }

            Tiles = new Collection<TmxLayerTile>();
            for (int i = 0; i < gids.Count; i++)
            {
                Tiles.Add(new TmxLayerTile(gids[i], i % width, i / width));
            }
        }
    }

    public class TmxObjectGroup : ITmxElement
    {
        public string Name { get; private set; }
        public TmxList<TmxObject> Objects { get; private set; }
        public PropertyDict Properties { get; private set; }

        public TmxObjectGroup(XElement xObjectGroup)
        {
            Name = (string)xObjectGroup.Attribute("name");
            Properties = new PropertyDict(xObjectGroup.Element("properties"));
            Objects = new TmxList<TmxObject>();
            foreach (XElement e in xObjectGroup.Elements("object"))
            {
                Objects.Add(new TmxObject(e));
            }
        }
    }

    public class TmxObject : ITmxElement
    {
        public int Id { get; private set; }
        public string Name { get; private set; }
        public string Type { get; private set; }
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }
        public int? Gid { get; private set; }
        public PropertyDict Properties { get; private set; }

        public TmxObject(XElement xObject)
        {
            Id = (int?)xObject.Attribute("id") ?? 0;
            Name = (string)xObject.Attribute("name") ?? "";
            Type = (string)xObject.Attribute("type") ?? (string)xObject.Attribute("class");
            X = (double?)xObject.Attribute("x") ?? 0;
            Y = (double?)xObject.Attribute("y") ?? 0;
            Width = (double?)xObject.Attribute("width") ?? 0;
            Height = (double?)xObject.Attribute("height") ?? 0;
            // Gid is the raw attribute with the flip bits left in, whereas TiledSharp builds a
            // TmxLayerTile in Tile for an object that has a gid.
            Gid = (int?)xObject.Attribute("gid");
            Properties = new PropertyDict(xObject.Element("properties"));
        }
    }
}
