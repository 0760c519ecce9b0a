using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Utils
{
    static class TextureUtils
    {
        private static readonly Dictionary<Texture2D, Color[]> _colorArrayCache = new Dictionary<Texture2D, Color[]>();
        private static readonly object _cacheLock = new object();

        /// <summary>
        /// Loads a PNG or JPG and premultiplies its alpha, as the content pipeline does for the
        /// textures the sprite batches draw.
        /// </summary>
        public static Texture2D FromStream(Stream stream)
        {
            // The pixels are premultiplied before the upload, so loading works off the UI thread.
            return Texture2D.FromStream(SpaceGame.GetGraphicsDevice(), stream, DefaultColorProcessors.PremultiplyAlpha);
        }

        /// <summary>
        /// The texture's pixels, read once and cached (textures are not changed after loading).
        /// </summary>
        public static Color[] GetTextureColorArray(Texture2D texture)
        {
            lock (_cacheLock)
            {
                Color[] colors;
                if (!_colorArrayCache.TryGetValue(texture, out colors) || colors.Length != texture.Width * texture.Height)
                {
                    colors = new Color[texture.Width * texture.Height];
                    texture.GetData(colors);
                    _colorArrayCache[texture] = colors;
                }
                return colors;
            }
        }

        public static bool IsPixelWithinTextureBounds(Texture2D texture, int x, int y)
        {
            return x >= 0 && y >= 0 && x < texture.Width && y < texture.Height;
        }

        /// <summary>
        /// Pixels outside the texture count as transparent.
        /// </summary>
        public static bool IsPixelOnTextureTransparent(Texture2D texture, int x, int y)
        {
            if (texture == null || !IsPixelWithinTextureBounds(texture, x, y))
                return true;
            return GetTextureColorArray(texture)[y * texture.Width + x].A == 0;
        }

        public static Color GetColorAtPoint(Texture2D texture, IntPoint point)
        {
            if (texture == null || !IsPixelWithinTextureBounds(texture, point.X, point.Y))
                return Color.Transparent;
            return GetTextureColorArray(texture)[point.Y * texture.Width + point.X];
        }

        /// <summary>
        /// Pixel (x, y) of the sprite at bounds inside a sheet whose colours are colorArray.
        /// </summary>
        public static Color GetPixelColor(Color[] colorArray, int textureWidth, Rectangle bounds, int x, int y)
        {
            int index = (bounds.Y + y) * textureWidth + bounds.X + x;
            if (index < 0 || index >= colorArray.Length)
                return Color.Transparent;
            return colorArray[index];
        }
    }
}
