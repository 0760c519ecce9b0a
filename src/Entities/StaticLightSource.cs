/*
 * Light source entity at a fixed position, holding a range, a color and a square byte grid of
 * lighting values that starts fully dark. Its bounding box is computed once in the constructor,
 * while the point test reads the live position and range, so a rectangle test and a finer point
 * test are both available.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    class StaticLightSource : Entity
    {
        private float _range;
        private Color _color;
        /// <summary>
        /// Square grid whose side length comes from the range.
        /// </summary>
        private byte[,] _lightingData;
        private Rectangle _maxRect;

        public int _lightMapStartX;
        public int _lightMapTileStartX;
        public int _lightMapStartY;
        public int _lightMapTileStartY;
        public int _lightMapWidth;
        public int _lightMapTileWidth;
        public int _lightMapHeight;
        public int _lightMapTileHeight;
        public byte[,] _lightMap;
        public bool _dirty = true;

        //concurrency and efficiency bullshit
        public bool _processing = false;

        public StaticLightSource(float x, float y, int width, int height, float range, Color color) : base(x, y, width, height)
        {
            _range = range;
            _color = color;

            //first load time hack: trigger SpriteSheet load time instead of when the prefab "comes to life" during its next update
            ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet");

            // The side is range divided by 32, times Map._lightingSubdivisions, truncated to an
            // int; for example a range of 96 with 4 subdivisions gives a 12 by 12 grid.
            int lightingMapSize = (int)(((_range / 32) * Map._lightingSubdivisions));
            _lightingData = new byte[lightingMapSize, lightingMapSize];

            //initialize to full dark
            for(int i = 0; i < lightingMapSize; ++i)
            {
                for(int j = 0; j < lightingMapSize; ++j)
                {
                    _lightingData[j, i] = 0;
                }
            }
            // Square of side twice the range, centered on the constructor position; later changes
            // to the position or to TileRange do not update it.
            _maxRect = new Rectangle((int)(x - _range), (int)(y - _range), (int)(_range * 2), (int)(_range * 2));
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition)
        {
        }

        public void CalculateLighting()
        {
        }

        public bool IntersectsRect(Rectangle rect)
        {
            if (_maxRect.Intersects(rect))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike IntersectsRect, this uses the current X, Y and range.
        /// </summary>
        public bool IsPointWithin(Vector2 point)
        {
            // Here the range is used as pixels, like the box above.
            if(GeomUtils.isWithin(point.X, point.Y, X, Y, _range))
            {
                return true;
            }
            return false;
        }

        public float TileRange
        {
            get
            {
                return _range;
            }
            set
            {
                _range = value;
            }
        }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }

        /// <summary>
        /// Returns the grid itself, so callers that write to it change this light's own data.
        /// </summary>
        public byte[,] GetLightingData()
        {
            return _lightingData;
        }
    }
}
