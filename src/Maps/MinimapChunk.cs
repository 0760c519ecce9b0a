/*
 * Holds one square chunk of the minimap as a CPU-side colour array, one Color per tile in
 * row-major order, mirrored by a render target of the same size. SetColor edits the array and sets
 * Dirty. Dirty is cleared by the owner after it calls UpdateTexture, which copies the array to the
 * render target; Draw always shows the last upload. Serialize and Deserialize read and write the
 * position, size and raw RGBA bytes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace SignsOfLife.Maps
{
    class MinimapChunk
    {
        public bool Dirty = false;
        private int _chunkWidth;
        public int ChunkX;
        public int ChunkY;
        private RenderTarget2D _rt;
        private Color[] _colorMap;

        public MinimapChunk(GraphicsDevice graphicsDevice, int chunkWidth, int chunkX, int chunkY)
        {
            this._chunkWidth = chunkWidth;
            this.ChunkX = chunkX;
            this.ChunkY = chunkY;
            // The render target preserves its contents, so the last uploaded image stays in place
            // between uploads.
            this._rt = new RenderTarget2D(graphicsDevice, chunkWidth, chunkWidth, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            this._colorMap = new Color[chunkWidth * chunkWidth];
        }

        public MinimapChunk(GraphicsDevice graphicsDevice, int chunkWidth, int chunkX, int chunkY, Color[] colorMap)
        {
            this._chunkWidth = chunkWidth;
            this.ChunkX = chunkX;
            this.ChunkY = chunkY;
            this._rt = new RenderTarget2D(graphicsDevice, chunkWidth, chunkWidth, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            this._colorMap = colorMap;
            // Marked dirty so colours loaded from data reach the still-blank render target on the
            // owner's next upload pass.
            this.Dirty = true;
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 drawPosition)
        {
            spriteBatch.Draw(this._rt, drawPosition, this._rt.Bounds, Color.White);
        }

        public void SetColor(int globalTileX, int globalTileY, Color color)
        {
            // Converts global tile coordinates to local ones; in chunk (1, 0) of width 512, global
            // (600, 5) gives local (88, 5) and index 5 * 512 + 88 = 2648.
            int innerTileX = globalTileX - this.ChunkX * this._chunkWidth;
            int innerTileY = globalTileY - this.ChunkY * this._chunkWidth;
            int innerDesiredIndex = innerTileY * this._chunkWidth + innerTileX;

            // skip writes when nothing changes
            if (innerDesiredIndex >= 0 && innerDesiredIndex < this._colorMap.Length && this._colorMap[innerDesiredIndex] != color)
            {
                // A negative local X with a positive row can still give an in-range index, one
                // that falls in the previous row, so it is rejected here and not written.
                if(innerTileX < 0)
                {
                    // this is a rare but known case caused by when the user tapped the exact corner tile of a chunk when drawing the minimap
                    // we no loger attempt to paint there
                    return;
                }
                this._colorMap[innerDesiredIndex] = color;
                this.Dirty = true;
            }
        }

        /// <summary>
        /// Replaces the whole array by reference and marks it for upload; the array should hold
        /// chunkWidth * chunkWidth entries to match the render target.
        /// </summary>
        public void SetColorMap(Color[] colorMap)
        {
            this._colorMap = colorMap;
            this.Dirty = true;
        }

        public void UpdateTexture()
        {
            // Copies the whole array to the GPU; callers decide when via Dirty, because this runs
            // per chunk.
            this._rt.SetData<Color>(this._colorMap);
        }

        /// <summary>
        /// Record layout: width, ChunkX, ChunkY, colour count, then 4 bytes per colour in R, G, B,
        /// A order.
        /// </summary>
        public void Serialize(BinaryWriter binWriter)
        {
            binWriter.Write(this._chunkWidth);
            binWriter.Write(this.ChunkX);
            binWriter.Write(this.ChunkY);
            binWriter.Write(this._colorMap.Length);
            foreach (Color color in this._colorMap)
            {
                binWriter.Write(color.R);
                binWriter.Write(color.G);
                binWriter.Write(color.B);
                binWriter.Write(color.A);
            }
        }

        public static MinimapChunk Deserialize(GraphicsDevice graphicsDevice, BinaryReader binReader)
        {
            int chunkWidth = binReader.ReadInt32();
            int chunkX = binReader.ReadInt32();
            int chunkY = binReader.ReadInt32();
            int colorLength = binReader.ReadInt32();
            // The colour count must equal width squared, computed as long to avoid overflow. On
            // seekable streams the remaining length must also hold count * 4 bytes before the
            // array is allocated.
            if (chunkWidth < 0 || (long)chunkWidth * chunkWidth != colorLength)
            {
                throw new InvalidDataException("Minimap chunk size does not match its color data.");
            }
            if (binReader.BaseStream.CanSeek && (long)colorLength * 4 > binReader.BaseStream.Length - binReader.BaseStream.Position)
            {
                throw new EndOfStreamException("Minimap chunk color data is truncated.");
            }
            Color[] colorMap = new Color[chunkWidth * chunkWidth];
            for (int ii = 0; ii < colorLength; ii++)
            {
                byte red = binReader.ReadByte();
                byte green = binReader.ReadByte();
                byte blue = binReader.ReadByte();
                byte alpha = binReader.ReadByte();
                Color color = new Color(red, green, blue, alpha);
                colorMap[ii] = color;
            }

            MinimapChunk mapChunk = new MinimapChunk(graphicsDevice, chunkWidth, chunkX, chunkY, colorMap);
            return mapChunk;
        }
    }
}
