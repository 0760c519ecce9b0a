/*
 * The piece is drawn by cutting the part of the sprite that overlaps its tile out of the decal
 * sheet and rotating it about the centre of the whole decal, so pieces that share a start, offset
 * and rotation line up. Update only counts time for decals with a positive lifetime; GetAlpha
 * fades the piece linearly between the fade-out start and the end of its life. Serialize writes
 * every field as comma-separated invariant-culture text, and DeSerialize reads the same field
 * order back.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;

namespace SignsOfLife.Tiles
{
    /// <summary>
    /// The piece of a decal sprite that lies over one tile. The decal's corner sits at the start
    /// tile plus a pixel offset; piece (i, j) draws the part of the sprite over tile (start + i,
    /// start + j), turned about the decal's centre. A lifetime of 0 or less never runs out.
    /// </summary>
    class DecalTile
    {
        /// <summary>
        /// Sheet holding every decal sprite; the map beside it names each sprite's rectangle on the
        /// sheet.
        /// </summary>
        public static string DecalSpriteSheetPath = "SpriteSheets/decalSpriteSheet";
        public static string DecalSpriteSheetMapPath = "SpriteSheets/decalSpriteSheetMap";

        private string _decalSpriteName;
        private int _startDecalX;
        private int _startDecalY;
        private int _pieceX;
        private int _pieceY;
        private int _lifeTimeMS;
        private int _startFadeOutTimeMS;
        /// <summary>
        /// Kept as a float while running but saved as a whole number, so fractions of a millisecond
        /// are lost across a save.
        /// </summary>
        private float _elapsedMS;
        private Vector2 _offset;
        private float _rotation;
        private Texture2D _texture;
        private Rectangle _decalBounds;

        public DecalTile(string decalSpriteName, int startDecalX, int startDecalY, int pieceX, int pieceY, int lifeTimeMS, int startFadeOutTimeMS, Vector2 offset)
        {
            _decalSpriteName = decalSpriteName;
            _startDecalX = startDecalX;
            _startDecalY = startDecalY;
            _pieceX = pieceX;
            _pieceY = pieceY;
            _lifeTimeMS = lifeTimeMS;
            _startFadeOutTimeMS = startFadeOutTimeMS;
            _offset = offset;
            _texture = ContentHandler.GetTexture(DecalSpriteSheetPath);
            // The sprite's rectangle on the sheet; its width and height are the decal's size in
            // pixels.
            _decalBounds = ContentHandler.GetCompiledRectangle(DecalSpriteSheetMapPath, decalSpriteName);
        }

        public int GlobalTileX
        {
            get { return _startDecalX + _pieceX; }
        }

        public int GlobalTileY
        {
            get { return _startDecalY + _pieceY; }
        }

        public bool IsDead { get; private set; }

        public void SetRotation(float rotation)
        {
            _rotation = rotation;
        }

        public void Update(GameTime gameTime)
        {
            // With no lifetime the elapsed time never grows, so GetAlpha keeps returning full
            // alpha.
            if (_lifeTimeMS <= 0)
            {
                return;
            }
            _elapsedMS += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_elapsedMS >= _lifeTimeMS)
            {
                IsDead = true;
            }
        }

        /// <summary>
        /// Full until the fade-out time has passed, then fading to nothing at the end of life.
        /// </summary>
        private float GetAlpha()
        {
            // The last test also keeps the division below from dividing by zero or a negative span
            // when the fade-out starts at or after the end of life.
            if (_lifeTimeMS <= 0 || _elapsedMS <= _startFadeOutTimeMS || _lifeTimeMS <= _startFadeOutTimeMS)
            {
                return 1f;
            }
            // Example: lifetime 2000, fade-out start 1500, elapsed 1750 gives 1 - 250 / 500 = 0.5.
            return MathHelper.Clamp(1f - (_elapsedMS - _startFadeOutTimeMS) / (_lifeTimeMS - _startFadeOutTimeMS), 0f, 1f);
        }

        private Rectangle GetTileRect()
        {
            // The world-pixel rectangle of the tile this piece covers.
            return new Rectangle(GlobalTileX * Tile.WIDTH, GlobalTileY * Tile.TILE_HEIGHT, Tile.WIDTH, Tile.TILE_HEIGHT);
        }

        private Rectangle GetDecalRect()
        {
            // The whole decal, unrotated, in world pixels; the offset is truncated to whole
            // pixels.
            return new Rectangle((int)(_startDecalX * Tile.WIDTH + _offset.X), (int)(_startDecalY * Tile.TILE_HEIGHT + _offset.Y), _decalBounds.Width, _decalBounds.Height);
        }

        /// <summary>
        /// Culling tests the piece's tile, not the sprite, so each piece is kept or dropped with
        /// its own tile.
        /// </summary>
        public bool IsWithinBounds(Rectangle bounds)
        {
            return bounds.Intersects(GetTileRect());
        }

        /// <summary>
        /// Draws into an open batch.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 offset)
        {
            Rectangle decalRect = GetDecalRect();
            // Overlap of the decal with this piece's tile; a piece lying outside the sprite gives
            // an empty overlap and draws nothing.
            Rectangle piece = Rectangle.Intersect(decalRect, GetTileRect());
            if (piece.Width <= 0 || piece.Height <= 0)
            {
                return;
            }
            // The source starts as far into the sprite as the overlap starts into the decal; for
            // example a decal at x 100 and a tile at x 116 give a source 16 pixels into the
            // sprite.
            Rectangle source = new Rectangle(_decalBounds.X + piece.X - decalRect.X, _decalBounds.Y + piece.Y - decalRect.Y, piece.Width, piece.Height);
            Vector2 decalCenter = new Vector2(decalRect.X + decalRect.Width / 2f, decalRect.Y + decalRect.Height / 2f);
            // The origin is measured from the source rectangle's corner, so drawing at the decal
            // centre puts the piece back in its place and the rotation turns it about the shared
            // centre.
            Vector2 origin = decalCenter - new Vector2(piece.X, piece.Y);
            // The offset parameter shifts only where the piece is drawn, not its world rectangles.
            spriteBatch.Draw(_texture, decalCenter + offset, source, Color.White * GetAlpha(), _rotation, origin, 1f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Fields go out in the order DeSerialize reads them: name, start x and y, piece x and y,
        /// lifetime, fade start, elapsed, offset x and y, rotation.
        /// </summary>
        public string Serialize()
        {
            return string.Join(",", _decalSpriteName, _startDecalX.ToString(CultureInfo.InvariantCulture), _startDecalY.ToString(CultureInfo.InvariantCulture),
                _pieceX.ToString(CultureInfo.InvariantCulture), _pieceY.ToString(CultureInfo.InvariantCulture),
                _lifeTimeMS.ToString(CultureInfo.InvariantCulture), _startFadeOutTimeMS.ToString(CultureInfo.InvariantCulture),
                ((int)_elapsedMS).ToString(CultureInfo.InvariantCulture), _offset.X.ToString(CultureInfo.InvariantCulture),
                _offset.Y.ToString(CultureInfo.InvariantCulture), _rotation.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads what Serialize wrote; data that does not parse gives null.
        /// </summary>
        public static DecalTile DeSerialize(Map map, string decalData)
        {
            string[] parts = decalData.Split(',');
            // Fewer than the 11 fields gives null; any fields after the eleventh are ignored.
            if (parts.Length < 11)
            {
                return null;
            }
            try
            {
                CultureInfo culture = CultureInfo.InvariantCulture;
                DecalTile decalTile = new DecalTile(parts[0], int.Parse(parts[1], culture), int.Parse(parts[2], culture),
                    int.Parse(parts[3], culture), int.Parse(parts[4], culture), int.Parse(parts[5], culture), int.Parse(parts[6], culture),
                    new Vector2(float.Parse(parts[8], culture), float.Parse(parts[9], culture)));
                // The constructor has no parameter for elapsed time, so it is set afterwards from
                // field 7.
                decalTile._elapsedMS = int.Parse(parts[7], culture);
                decalTile.SetRotation(float.Parse(parts[10], culture));
                return decalTile;
            }
            catch (Exception ex)
            {
                // Parse failures and anything thrown while the constructor loads the sheet are
                // logged, and the caller gets null.
                Logger.WriteLine(ex.ToString());
                return null;
            }
        }
    }
}
