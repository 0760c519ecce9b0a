/*
 * Represents a static scenery sprite as an Entity. It draws a sub-rectangle of a texture at the
 * entity position plus a horizontal offset from the map, and can mirror it. Instances can be
 * rebuilt from a binary stream through NetworkEncode and NetworkDecode, or from a comma-separated
 * string through Serialize and DeSerialize. Neither format carries the texture or the sprite
 * rectangle. Both decoders look these up from configuration by the stored image name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Maps;
using SignsOfLife.XML;
using System;
using System.Globalization;
using System.IO;

namespace SignsOfLife.Background
{
    class BackgroundObject : Entity
    {
        private Texture2D _texture;

        private Rectangle _spriteBounds;

        private float _scale;

        private int _tileX;

        private int _tileY;

        /// <summary>
        /// Configuration key used to recover the texture and sprite bounds when decoding; it is the
        /// last field in both formats.
        /// </summary>
        private string _imageName;

        public BackgroundObject(Map map, float locX, float locY, Texture2D texture, Rectangle spriteBounds, float scale, bool isFlippped, string imageName) : base(locX, locY, spriteBounds.Width, spriteBounds.Height)
        {
            _map = map;
            _texture = texture;
            _spriteBounds = spriteBounds;
            _scale = scale;
            _isFlipped = isFlippped;
            _imageName = imageName;
        }

        /// <summary>
        /// Leaves every field at its default and makes a zero-size entity; NetworkDecode can then
        /// fill in position, texture, bounds and size.
        /// </summary>
        public BackgroundObject() : base(0, 0, 0, 0)
        {
        }

        public Texture2D Texture
        {
            get { return this._texture; }
            set { this._texture = value; }
        }

        public Rectangle SpriteBounds
        {
            get { return this._spriteBounds; }
            set { this._spriteBounds = value; }
        }

        public float Scale
        {
            get { return this._scale; }
            set { this._scale = value; }
        }

        public int TileX
        {
            get { return this._tileX; }
            set { this._tileX = value; }
        }

        public int TileY
        {
            get { return this._tileY; }
            set { this._tileY = value; }
        }

        public void Update(GameTime gameTime)
        {
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // The map's offset for this entity is added to X only. Both branches draw with the
            // origin at the top-left, no rotation, scale _scale and layer depth 0, and differ only
            // in horizontal flipping.
            float drawOffsetX = _map.DetermineEntityLoopOffsetX(this);
            if (_isFlipped)
            {
                spriteBatch.Draw(this._texture,
                                 new Vector2(drawOffsetX + X, Y),
                                 this._spriteBounds,
                                 Color.White,
                                 0f,
                                 Vector2.Zero,
                                 this._scale,
                                 SpriteEffects.FlipHorizontally,
                                 0);
            }
            else
            {
                spriteBatch.Draw(this._texture,
                                 new Vector2(drawOffsetX + X, Y),
                                 this._spriteBounds,
                                 Color.White,
                                 0f,
                                 Vector2.Zero,
                                 this._scale,
                                 SpriteEffects.None,
                                 0);
            }
        }

        public void NetworkEncode(BinaryWriter outmsg)
        {
            // Writes Id (int), then X, Y and Scale (floats), the flip flag, and a length-prefixed
            // string. NetworkDecode reads exactly this sequence, so the two methods must change
            // together.
            outmsg.Write(_Id);
            outmsg.Write(X);
            outmsg.Write(Y);
            outmsg.Write(Scale);
            outmsg.Write(_isFlipped);
            outmsg.Write(_imageName);
        }

        public void NetworkDecode(BinaryReader inmsg)
        {
            var newID = inmsg.ReadInt32();
            var locX = inmsg.ReadSingle();
            var locY = inmsg.ReadSingle();
            var scale = inmsg.ReadSingle();
            var isFlippped = inmsg.ReadBoolean();
            var imageName = inmsg.ReadString();

            _Id = newID;
            X = locX;
            Y = locY;
            // The texture and bounds always come from the "default" biome entry, looked up by the
            // image name, not from the stream.
            BiomeData biomeData = Config.GetBiomeConfigData("default");
            this._texture = ContentHandler.GetTexture(biomeData.BackgroundObjectsTexturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(
                biomeData.BackgroundObjectsTextureMapPath,
                imageName);
            // Size is the unscaled sprite rectangle; Scale only affects drawing.
            Width = _spriteBounds.Width;
            Height = _spriteBounds.Height;
            Scale = scale;

            _isFlipped = isFlippped;
            _imageName = imageName;
        }

        public string Serialize()
        {
            // Floats use the invariant culture, so a number never contains a comma and the comma
            // stays the field separator. Example: Id 7, X 12.5, Y 40, Scale 1, flipped, image
            // "tree" gives "7,12.5,40,1,True,tree".
            return $"{_Id}," +
                   $"{X.ToString(CultureInfo.InvariantCulture)}," +
                   $"{Y.ToString(CultureInfo.InvariantCulture)}," +
                   $"{Scale.ToString(CultureInfo.InvariantCulture)}," +
                   $"{_isFlipped}," +
                   $"{_imageName}";
        }

        public static BackgroundObject DeSerialize(Map map, string dataString)
        {
            try
            {
                // Fields are read by position, and anything after the sixth field is ignored.
                // bool.Parse accepts the "True"/"False" text that Serialize writes.
                string[] dataArray = dataString.Split(',');
                var newID = int.Parse(dataArray[0], CultureInfo.InvariantCulture);
                var locX = float.Parse(dataArray[1], CultureInfo.InvariantCulture);
                var locY = float.Parse(dataArray[2], CultureInfo.InvariantCulture);
                var scale = float.Parse(dataArray[3], CultureInfo.InvariantCulture);
                var isFlippped = bool.Parse(dataArray[4]);
                var imageName = dataArray[5];

                // The sprite bounds come from the object type and the texture from the
                // name-to-texture table, both keyed by the image name.
                BackgroundObjectType backgroundObjectType = Config.GetBackgroundObjectType(imageName);
                return new BackgroundObject(map,
                                            locX,
                                            locY,
                                            Config._backgroundObjectName2Texture[imageName],
                                            backgroundObjectType.SpriteBounds,
                                            scale,
                                            isFlippped,
                                            imageName);
            }
            catch (Exception ex)
            {
                // An exception such as too few fields or a parse error is logged to both outputs
                // and becomes a null return, so callers must check for null.
                Logger.Echo(ex.ToString());
                Logger.WriteLine(ex.ToString());
                return null;
            }
        }
    }
}
