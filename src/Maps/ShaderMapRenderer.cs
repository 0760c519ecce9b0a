/*
 * Renders the tile map through shaders by encoding each tile as one packed color, in chunks of
 * 64×64 tiles. The constructor builds every chunk from the tile array, creates the off-screen
 * target and subscribes to tile-change notifications. TileChanged only queues a changed position
 * on its chunk. DrawTiles later flushes that queue through UpdateMap, which recomputes the colors
 * from the tile array and uploads them, and then draws the chunks into TileRenderTarget through
 * the visualizeTiles effect with the camera transform. ChangeResolution resizes that target and
 * re-uploads all chunk colors, and DrawTiles calls it when the target's content is lost.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Maps
{
    internal class ShaderMapRenderer : IDisposable
    {
        /// <summary>
        /// Shifts drawing by half a pixel; it is multiplied in front of both orthographic
        /// projections.
        /// </summary>
        private static readonly Matrix _halfPixelOffset =
            Matrix.CreateTranslation(-0.5f, -0.5f, 0f);

        /// <summary>
        /// OverWidth and OverHeight give the render target size: the screen rounded down to whole
        /// tiles plus four tiles. ChangeResolution sets both.
        /// </summary>
        public int OverWidth;
        public int OverHeight;
        public int OffsetWidth;
        public int OffsetHeight;
        public RenderTarget2D TileRenderTarget;
        private readonly Tile[,] _tileMap;
        /// <summary>
        /// Map size in tiles. It is static, so every instance sees the size passed to the most
        /// recent constructor.
        /// </summary>
        private static int _width;
        private static int _height;
        private readonly Effect _tileEffect;
        private readonly Effect _visualizeTiles;
        private static Texture2D _dummyt;
        private readonly Matrix _mapProjection;
        private Matrix _drawProjection;
        private readonly List<ColorChunk> _updatedChunks;
        private readonly Texture2D _spriteTexture;
        private bool _updated;
        private int _count;
        /// <summary>
        /// Chunks in row-major order, _chunkWidth per row, rebuilt by ReloadMap.
        /// </summary>
        private ColorChunk[] _chunkgrid;
        private int _chunkWidth;
        private int _chunkHeight;
        private readonly Texture2D _dummyt2;
        private const int CHUNK_TILE_SIZE = 64;
        private const int TILE_SIZE = 32;
        /// <summary>
        /// 2048 is one chunk edge in world pixels, and also the step used when packing tile state
        /// into a color.
        /// </summary>
        private const int CHUNK_PIXEL_SIZE = CHUNK_TILE_SIZE*TILE_SIZE;

        /// <summary>
        /// ReloadMap must run before ChangeResolution, because ChangeResolution uploads every
        /// chunk's colors. The tile-change subscription comes last, after _updatedChunks exists.
        /// </summary>
        public ShaderMapRenderer(Tile[,] tiles, int width, int height, TileChangedEvent tileChangedEvent)
        {
            _width = width;
            _height = height;
            _tileMap = tiles;
            _spriteTexture = Graphics._tileSpriteSheet;

            _dummyt = new Texture2D(SpaceGame.GetGraphicsDevice(), 1, 1);
            _dummyt.SetData(new[] {Color.Transparent});

            _dummyt2 = new Texture2D(SpaceGame.GetGraphicsDevice(), 1, 1, false, SurfaceFormat.Color);
            _dummyt2.SetData(new[] {Color.FromNonPremultiplied(255, 255, 255, 35)});

            _tileEffect = ContentHandler.GetEffect("TileMap");
            _visualizeTiles = ContentHandler.GetEffect("visualizeTiles");
            // Maps a 64-unit square onto the view, one unit per tile of a chunk.
            _mapProjection = Matrix.CreateOrthographicOffCenter(0, CHUNK_TILE_SIZE, CHUNK_TILE_SIZE, 0, 0, 1);
            _tileEffect.CurrentTechnique = _tileEffect.Techniques["tUpdateObstacles"];
            _tileEffect.Parameters["MatrixTransform"].SetValue(_halfPixelOffset*_mapProjection);
            _visualizeTiles.CurrentTechnique = _visualizeTiles.Techniques["tDrawVis"];
            _visualizeTiles.Parameters["spriteBounds"].SetValue(new Vector2(Graphics._tileSpriteSheet.Width, Graphics._tileSpriteSheet.Height));
            ReloadMap();
            ChangeResolution(SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT);
            // DrawTiles binds the sprite sheet to texture slot 1, so the samplers here are set to
            // point sampling with wrapping.
            SpaceGame.GetGraphicsDevice().SamplerStates[1] = SamplerState.PointWrap;
            SpaceGame.GetGraphicsDevice().SamplerStates[2] = SamplerState.PointWrap;
            _updatedChunks = new List<ColorChunk>(TILE_SIZE);
            tileChangedEvent.TileChange += TileChanged;
        }

        /// <summary>
        /// Defers the work. It records the tile position and value on its chunk and adds the chunk
        /// to the dirty list only once, however many of its tiles change. Colors are recomputed in
        /// UpdateMap at the next DrawTiles.
        /// </summary>
        public void TileChanged(object map, TileChangeEventArgs t)
        {
            ColorChunk chunk = GetChunk(t.X, t.Y);
            chunk.updates.Add(t.TileValue == 0 ? new IntPoint3(t.X, t.Y, 0) : new IntPoint3(t.X, t.Y, t.TileValue));

            if (!_updatedChunks.Contains(chunk))
            {
                _updatedChunks.Add(chunk);
            }

            _updated = true;
        }

        private Color getTileColor(int tileX, int tileY)
        {
            return getTileColor(GetTileUnsafe(tileX, tileY));
        }

        /// <summary>
        /// Packs the tile's sprite location into a color. X goes into R (low byte) and G (high
        /// byte). Y goes into B and A, where Y is the sprite rect's Y plus RotByte×2048, plus 8192
        /// if flipped, plus (Health−1)×16384. Example: a sprite at (96, 64) with RotByte 1, not
        /// flipped, Health 1 gives x 96 → R 96, G 0, and y 2112 → B 64, A 8. Only the low 16 bits
        /// of each value are kept.
        /// </summary>
        private Color getTileColor(Tile tile)
        {
            // Air, tile ID 999 and zero-health tiles all map to an all-zero color.
            if (tile.IsAir() || tile.TileID == 999 || tile.Health == 0)
            {
                return new Color(0, 0, 0, 0);
            }
            int x, y, rot, flip, health, owner;
            byte[] b = new byte[4];
            flip = tile.Flipped ? 1 : 0;
            var colorRect = tile.SpriteBounds;
            x = colorRect.X;
            int _y = colorRect.Y;
            rot = (tile.RotByte*CHUNK_PIXEL_SIZE);
            flip = (flip*CHUNK_PIXEL_SIZE*4);
            health = (tile.Health - 1)*CHUNK_PIXEL_SIZE*4*2;
            owner = 0;
            x = x + owner;
            y = _y + rot + flip + health;
            b[0] = (byte)(x & 0xFF);
            b[1] = (byte)(x >> 8 & 0xFF);
            b[2] = (byte)(y & 0xFF);
            b[3] = (byte)(y >> 8 & 0xFF);
            return new Color(b[0], b[1], b[2], b[3]);
        }

        /// <summary>
        /// Rebuilds every chunk from the tile array, which drops any updates queued in the old
        /// chunks. It creates new chunks and surfaces but uploads no colors; ChangeResolution does
        /// that.
        /// </summary>
        public void ReloadMap()
        {
            // Rounding up keeps partial chunks at the map edges; cells past the map stay empty.
            _chunkWidth = (_width + CHUNK_TILE_SIZE - 1) / CHUNK_TILE_SIZE;
            _chunkHeight = (_height + CHUNK_TILE_SIZE - 1) / CHUNK_TILE_SIZE;
            // Example: a 100×70-tile map gives (100+63)/64 = 2 by (70+63)/64 = 2, four chunks in
            // all.
            _chunkgrid = new ColorChunk[_chunkWidth*_chunkHeight];
            for (int chunkY = 0; chunkY < _chunkHeight; chunkY++)
            {
                int starty = CHUNK_TILE_SIZE*chunkY;
                for (int chunkX = 0; chunkX < _chunkWidth; chunkX++)
                {
                    ColorChunk chunk = new ColorChunk();
                    int startX = CHUNK_TILE_SIZE*chunkX;
                    for (int y = 0; y < CHUNK_TILE_SIZE; y++)
                    {
                        int ty = starty + y;
                        for (int x = 0; x < CHUNK_TILE_SIZE; x++)
                        {
                            Tile t = GetTileUnsafe(startX + x, ty);
                            chunk.Colors[GetChunkIndex(x, y)] =
                                startX + x < _width ? getTileColor(t) : new Color(0, 0, 0, 0);
                        }
                    }
                    // Bounds are in world pixels: chunk (1, 0) starts at (2048, 0) and spans
                    // 2048×2048.
                    chunk.Bounds =
                        new Rectangle(startX*TILE_SIZE, starty*TILE_SIZE, CHUNK_PIXEL_SIZE, CHUNK_PIXEL_SIZE);
                    // Index equals the chunk's slot in _chunkgrid.
                    int index = GetIndex(chunkX, chunkY, _chunkWidth);
                    chunk.Index = index;
                    _chunkgrid[chunkY*_chunkWidth + chunkX] = chunk;
                }
            }
        }

        /// <summary>
        /// Colors are read from the tile array at flush time, not from the queued tile value, so
        /// several changes to one tile end in its latest state. Each dirty chunk's whole 64×64
        /// color array is uploaded again.
        /// </summary>
        private void UpdateMap()
        {
            foreach (ColorChunk chunk in _updatedChunks)
            {
                foreach (IntPoint3 t in chunk.updates)
                {
                    Color c = getTileColor(t.X, t.Y);
                    chunk.Colors[GetColorIndex(t.X, t.Y)] = c;
                }
                chunk.Surface.Ping.SetData(chunk.Colors);
                chunk.updates.Clear();
            }

            _updatedChunks.Clear();
            _updated = false;
        }

        /// <summary>
        /// Rows outside the map give null. Example: tile (130, 70) on a map three chunks wide gives
        /// slot (70/64)×3 + 130/64 = 5.
        /// </summary>
        private ColorChunk GetChunk(int tileX, int tileY)
        {
            if ((tileY < 0) || (tileY >= _height))
            {
                return null;
            }

            return _chunkgrid[(tileY / CHUNK_TILE_SIZE) * _chunkWidth + (int)(tileX / CHUNK_TILE_SIZE)];
        }

        /// <summary>
        /// Gives the index within a chunk: tile (130, 70) becomes local (2, 6), index 6×64 + 2 =
        /// 386.
        /// </summary>
        private int GetColorIndex(int tileX, int tileY)
        {
            return GetChunkIndex(tileX%CHUNK_TILE_SIZE, tileY%CHUNK_TILE_SIZE);
        }

        /// <summary>
        /// Example: 1280×720 gives (40+4)×32 = 1408 by (22+4)×32 = 832. Every chunk's colors are
        /// re-uploaded because this also runs after lost content, and the constructor relies on it
        /// for the first upload.
        /// </summary>
        public void ChangeResolution(int screenWidth, int screenHeight)
        {
            OverWidth = (screenWidth/TILE_SIZE + 4)*TILE_SIZE;
            OverHeight = (screenHeight/TILE_SIZE + 4)*TILE_SIZE;
            _drawProjection = Matrix.CreateOrthographicOffCenter(0, OverWidth, OverHeight, 0, 0, 1);
            _visualizeTiles.Parameters["MatrixTransform"].SetValue(_halfPixelOffset*_drawProjection);
            TileRenderTarget = new RenderTarget2D(SpaceGame.GetGraphicsDevice(), OverWidth, OverHeight);
            foreach (ColorChunk chunk in _chunkgrid)
            {
                chunk.Surface.Ping.SetData(chunk.Colors);
            }
        }

        /// <summary>
        /// On a frame where the target's content was lost, nothing is drawn: it unbinds the target,
        /// rebuilds it and returns. Otherwise pending tile changes are flushed before chunks are
        /// chosen, so the drawn colors include them.
        /// </summary>
        public void DrawTiles(SpriteBatch spriteBatch, float rtPosX, float rtPosY, int screenWidth, int screenHeight,
            Map map)
        {
            if (TileRenderTarget.IsContentLost)
            {
                SpaceGame.GetGraphicsDevice().SetRenderTarget(null);
                ChangeResolution(SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT);
                return;
            }

            if (_updated)
            {
                UpdateMap();
            }

            // With worldX and worldY fixed at 0, both offsets are 0 and chunks are drawn at their
            // world Bounds, leaving placement to the camera transform.
            int worldX = 0;
            int worldY = 0;
            OffsetHeight = (worldY)%TILE_SIZE;
            OffsetWidth = (worldX)%TILE_SIZE;

            List<ColorChunk> selected = GetChunks(new Rectangle(worldX - TILE_SIZE, worldY - TILE_SIZE,
                SpaceGame.SCREEN_WIDTH + TILE_SIZE, SpaceGame.SCREEN_HEIGHT + TILE_SIZE));
            SpaceGame.GetGraphicsDevice().SetRenderTarget(TileRenderTarget);
            SpaceGame.GetGraphicsDevice().Clear(Color.Transparent);
            // Binds the sprite sheet to slot 1 so the effect can read it alongside each chunk's
            // color texture.
            SpaceGame.GetGraphicsDevice().Textures[1] = _spriteTexture;

            // With opaque blending, chunk pixels overwrite the cleared target rather than mixing
            // with it.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointWrap, null, null,
                _visualizeTiles, SpaceGame.GetCamera().get_transformation());
            foreach (ColorChunk chunk in selected)
            {
                var newBounds = new Rectangle(-1*worldX + OffsetWidth + chunk.Bounds.X,
                    -1*worldY + OffsetHeight + chunk.Bounds.Y,
                    chunk.Bounds.Width, chunk.Bounds.Height);
                spriteBatch.Draw(chunk.Surface.Ping, newBounds, Color.White);
            }
            spriteBatch.End();
            // Unbinds the target so later drawing goes to the back buffer and TileRenderTarget can
            // be sampled.
            SpaceGame.GetGraphicsDevice().SetRenderTarget(null);
        }

        /// <summary>
        /// Converts the selection's corners to tile coordinates and steps from the upper-left tile
        /// in whole chunks of 64 tiles. Each loop runs past the lower-right tile by the selection's
        /// tile span plus 63. The outer variable x walks rows (the .Y parts) and y walks columns,
        /// so GetChunk(y, x) gets column then row. Null chunks from rows outside the map are
        /// skipped.
        /// </summary>
        private List<ColorChunk> GetChunks(Rectangle selection)
        {
            var result = new List<ColorChunk>();
            IntPoint upperLeft = Map.GetTileLocAtPoint(selection.Left, selection.Top);
            IntPoint lowerRight = Map.GetTileLocAtPoint(selection.Right, selection.Bottom);
            for (int x = upperLeft.Y;
                x < (lowerRight.Y + (lowerRight.Y - upperLeft.Y)) + (CHUNK_TILE_SIZE - 1);
                x += CHUNK_TILE_SIZE)
            {
                for (int y = upperLeft.X;
                    y < (lowerRight.X + (lowerRight.X - upperLeft.X)) + (CHUNK_TILE_SIZE - 1);
                    y += CHUNK_TILE_SIZE)
                {
                    ColorChunk chunk = GetChunk(y, x);
                    if (chunk != null)
                        result.Add(chunk);
                }
            }
            return result;
        }

        public ColorChunk GetChunk(IntPoint point)
        {
            return GetChunk(point.X, point.Y);
        }

        /// <summary>
        /// Writes a PNG named "screenshot" plus this instance's counter to the working directory.
        /// The counter rises only after the write completes, and it starts at 0 for each instance.
        /// </summary>
        public void DoScreenshot(Texture2D target)
        {
            string p = "screenshot" + _count + ".png";
            using (Stream stream = File.OpenWrite(p))
            {
                target.SaveAsPng(stream, target.Width, target.Height);
            }
            _count++;
        }

        /// <summary>
        /// Row-major conversion by map width: with width 100, index 250 becomes (50, 2), and
        /// GetIndex turns it back.
        /// </summary>
        public int GetX(int index)
        {
            return index%_width;
        }

        public int GetY(int index)
        {
            return index/_width;
        }

        public IntPoint GetXY(int index)
        {
            return new IntPoint(index%_width, index/_width);
        }

        public int GetIndex(int x, int y)
        {
            return y*_width + x;
        }

        public int GetIndex(int x, int y, int width)
        {
            return y*width + x;
        }

        public int GetChunkIndex(int x, int y)
        {
            return y*CHUNK_TILE_SIZE + x;
        }

        public int Size()
        {
            return _height*_width;
        }

        /// <summary>
        /// Rows above or below the map return SpaceGame.DummyTile. The column goes through
        /// MathUtils.LoopInt with the width before the [row, column] array is indexed.
        /// </summary>
        private Tile GetTileUnsafe(int tX, int tY)
        {
            if (tY < 0)
            {
                return SpaceGame.DummyTile;
            }
            if (tY >= _height)
            {
                return SpaceGame.DummyTile;
            }
            int lX = MathUtils.LoopInt(_width, tX);
            return _tileMap[tY, lX];
        }

        /// <summary>
        /// Air reads as 0 and every other tile as its TileID, the same value TileChangedEvent
        /// sends.
        /// </summary>
        public int GetTileID(int tX, int tY)
        {
            Tile tile = GetTileUnsafe(tX, tY);
            if (!tile.IsAir())
            {
                return tile.TileID;
            }
            return 0;
        }

        public void Dispose()
        {
            TileRenderTarget.Dispose();
            _dummyt.Dispose();
            _dummyt2.Dispose();
        }
    }

    /// <summary>
    /// One 64×64-tile block: Colors holds one packed color per tile in row-major order, Surface
    /// holds its texture (read through Ping), and updates queues changed positions until UpdateMap
    /// flushes them.
    /// </summary>
    internal class ColorChunk
    {
        public List<IntPoint3> updates = new List<IntPoint3>(32);

        public ColorChunk()
        {
            Surface = new RenderSurface(SpaceGame.GetGraphicsDevice(), 64, 64, 4, false);
            Colors = new Color[64*64];
        }

        public Color[] Colors { get; set; }

        public RenderSurface Surface { get; set; }

        public Rectangle Bounds { get; set; }

        public int Index { get; set; }
    }
}
