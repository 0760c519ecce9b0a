/*
 * Holds a remembered spot: a marked flag, a position and a map GUID, plus a small texture drawn
 * from the tiles around that spot. Use opens the rune window for the local player, and Mark and
 * MarkHack fill the fields and redraw the texture. The fields are saved as XML attributes and sent
 * over the network. On reading either form, the texture is redrawn only when the loaded map is the
 * marked one, since the tiles come from that map.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.Entities.Items.Materials
{
    /// <summary>
    /// A xenoid rune that remembers a place: Mark stores the player's position and map and takes
    /// a small picture of the surroundings; its rune window then offers gates and recall to that
    /// place.
    /// </summary>
    class XenoidLocationMarker : InventoryItem
    {
        /// <summary>
        /// Texture size in pixels; each tile becomes a 4×4 block, giving 138/4 = 34 columns and
        /// 112/4 = 28 rows of tiles.
        /// </summary>
        const int SCREENSHOT_WIDTH = 138;
        const int SCREENSHOT_HEIGHT = 112;
        const int SCREENSHOT_PIXEL_SIZE = 4;

        /// <summary>
        /// Created once per rune and reused on every Use.
        /// </summary>
        protected GUMP_XenoidLocationMarker _gumpRune;
        protected bool _isStand;
        /// <summary>
        /// Created by the first screenshot and reused after that; null until then.
        /// </summary>
        public Texture2D _screenshotTexture;

        public bool Marked;
        public Vector2 MarkedPosition;
        public Guid MapGUID;

        public XenoidLocationMarker() : base(0, 0, ContentHandler.GetItemTextureBounds("xenite_rune"))
        {
            Name = "Xenite Rune";
            Description = "A carved stone that hums faintly. It seems to remember places.";
            Category = "xenoid";
            NewInventoryItemType = InventoryItemType.XENOID_LOCATION_MARKER;
            _gumpRune = new GUMP_XenoidLocationMarker(0, 0);
            _gumpRune.LocationMarker = this;
            WorldCursorOverrideType = CursorType.USE;
            InventoryCursorOverrideType = CursorType.USE;
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
            // When another player uses the rune, no window opens on this machine.
            if (playerEntity != SpaceGame._playerEntity)
            {
                return;
            }
            // Centres the window on the rune when it lies in the world, and on the screen
            // otherwise.
            Vector2 screenPos = IsInWorld ? SpaceGame.GetCamera().WorldToScreen(CurGlobalCenter) : new Vector2(SpaceGame.GetGraphicsDevice().Viewport.Width / 2f, SpaceGame.GetGraphicsDevice().Viewport.Height / 2f);
            _gumpRune.X = screenPos.X - _gumpRune.Width / 2f;
            _gumpRune.Y = screenPos.Y - _gumpRune.Height / 2f;
            SpaceGame._hud.AddTempUIElement(_gumpRune);
        }

        public void Mark(PlayerEntity playerEntity)
        {
            MarkHack(playerEntity._map, playerEntity.Pos);
        }

        /// <summary>
        /// Marks a given spot of a map (world generation uses it to point stands at a room).
        /// </summary>
        public void MarkHack(Map map, Vector2 position)
        {
            Marked = true;
            MarkedPosition = position;
            MapGUID = map.MapGuid;
            TakeScreenshot(map);
        }

        /// <summary>
        /// A coarse picture of the tiles around the marked spot: solid ground dark, open space
        /// light.
        /// </summary>
        void TakeScreenshot(Map map)
        {
            int columns = SCREENSHOT_WIDTH / SCREENSHOT_PIXEL_SIZE;
            int rows = SCREENSHOT_HEIGHT / SCREENSHOT_PIXEL_SIZE;
            // Since 34 × 4 is 136, the two rightmost pixel columns are never written and keep the
            // array's default transparent black.
            Color[] pixels = new Color[SCREENSHOT_WIDTH * SCREENSHOT_HEIGHT];
            // Floor rather than a cast, so negative positions still map to the tile they lie in: x
            // = -1 gives tile -1, not 0.
            int centerTileX = (int)Math.Floor(MarkedPosition.X / Tiles.Tile.TILE_WIDTH);
            int centerTileY = (int)Math.Floor(MarkedPosition.Y / Tiles.Tile.TILE_HEIGHT);
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    // The grid spans 17 tiles left and 16 right of the centre tile, and 14 above
                    // and 13 below it.
                    Tiles.Tile tile = map.GetTileSafe(centerTileX - columns / 2 + column, centerTileY - rows / 2 + row);
                    // Air tiles get the darker blue, any other tile the lighter one.
                    Color color = tile.IsAir() ? new Color(40, 70, 90) : new Color(150, 200, 210);
                    for (int y = 0; y < SCREENSHOT_PIXEL_SIZE; y++)
                    {
                        // Index of the first pixel in row y of this block; each row of the texture
                        // is SCREENSHOT_WIDTH pixels long.
                        int start = (row * SCREENSHOT_PIXEL_SIZE + y) * SCREENSHOT_WIDTH + column * SCREENSHOT_PIXEL_SIZE;
                        for (int x = 0; x < SCREENSHOT_PIXEL_SIZE; x++)
                        {
                            pixels[start + x] = color;
                        }
                    }
                }
            }
            if (_screenshotTexture == null)
            {
                _screenshotTexture = new Texture2D(SpaceGame.GetGraphicsDevice(), SCREENSHOT_WIDTH, SCREENSHOT_HEIGHT);
            }
            // Overwrites the whole texture, so marking again replaces the old picture.
            _screenshotTexture.SetData(pixels);
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            // An unmarked rune writes no position attributes, and ReadXMLAttributes then leaves it
            // unmarked.
            if (Marked)
            {
                xmlWriter.WriteStartAttribute("MarkedX");
                // Invariant culture keeps '.' as the decimal separator on every locale, matching
                // the parse in ReadXMLAttributes.
                xmlWriter.WriteString(MarkedPosition.X.ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteEndAttribute();
                xmlWriter.WriteStartAttribute("MarkedY");
                xmlWriter.WriteString(MarkedPosition.Y.ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteEndAttribute();
                xmlWriter.WriteStartAttribute("MapGUID");
                xmlWriter.WriteString(MapGUID.ToString());
                xmlWriter.WriteEndAttribute();
            }
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            // MarkedX alone signals a mark; MarkedY and MapGUID are then expected too.
            if (itemXMLData.Attribute("MarkedX") != null)
            {
                Marked = true;
                MarkedPosition = new Vector2(float.Parse(itemXMLData.Attribute("MarkedX").Value, CultureInfo.InvariantCulture), float.Parse(itemXMLData.Attribute("MarkedY").Value, CultureInfo.InvariantCulture));
                MapGUID = Guid.Parse(itemXMLData.Attribute("MapGUID").Value);
                // The tiles come from the current map, so a rune marked on another map gets no
                // picture here.
                if (SpaceGame._map != null && SpaceGame._map.MapGuid == MapGUID)
                {
                    TakeScreenshot(SpaceGame._map);
                }
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            // All four values are written even when unmarked, so the message length does not
            // depend on the flag; NetworkDeserialize reads them in the same order.
            outmsg.Write(Marked);
            outmsg.Write(MarkedPosition.X);
            outmsg.Write(MarkedPosition.Y);
            outmsg.Write(MapGUID.ToByteArray());
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            Marked = inmsg.ReadBoolean();
            MarkedPosition = new Vector2(inmsg.ReadSingle(), inmsg.ReadSingle());
            // Guid.ToByteArray writes 16 bytes, and exactly those are read back here.
            MapGUID = new Guid(inmsg.ReadBytes(16));
            if (Marked && SpaceGame._map != null && SpaceGame._map.MapGuid == MapGUID)
            {
                TakeScreenshot(SpaceGame._map);
            }
        }
    }
}
