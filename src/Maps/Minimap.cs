/*
 * Keeps a tile-resolution picture of the map as a grid of square chunks of MAX_WIDTH tiles each,
 * draws it centred on the player with horizontal wrap-around, and overlays markers for points of
 * interest. Colours reach the chunks through SetColor, either from callers or from the
 * wrist-scanner sampling in Update. A chunk is only uploaded to its texture later, inside Update.
 * That upload runs only when Draw has set _currentlyDrawing since the previous Update, so the
 * order Draw then Update drives refreshes. SerializeToByteArray and DeserializeByteArray
 * round-trip the size, the chunks and MapGUID.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using System.IO;

namespace SignsOfLife.Maps
{
    class Minimap
    {
        /// <summary>
        /// Side length of one chunk, in tiles. The same value sets the chunk texture size, the
        /// chunk count and the tile-to-chunk division.
        /// </summary>
        private static int MAX_WIDTH = 512;

        /// <summary>
        /// Indexed [row, column], that is [chunkY, chunkX]. After deserialization a slot can be
        /// null if no record named that position.
        /// </summary>
        private MinimapChunk[,] _minimapChunks;
        private int _numChunksWide;
        private int _numChunksTall;
        private int _mapWidth;
        private int _mapHeight;
        public Guid MapGUID = Guid.Empty;
        private SignsOfLife.Camera.Camera2D _camera;
        /// <summary>
        /// Throttle for texture uploads. It is set to 1000 after any upload and only counts down on
        /// Updates that follow a Draw.
        /// </summary>
        private double _updateDelayRemainingMS = 0;
        /// <summary>
        /// Set by Draw and cleared by the next Update, so chunk uploads happen only while the
        /// minimap is being shown.
        /// </summary>
        private bool _currentlyDrawing = false;

        public Minimap(GraphicsDevice graphicsDevice, Map map)
        {
            this.MapGUID = map.MapGuid;
            this._mapWidth = map.GetNumCols();
            this._mapHeight = map.GetNumRows();
            // Chunk counts round up, so a partial last chunk still gets a texture; a width of 1100
            // gives 1100 / 512 = 2 with remainder 76, so 3 chunks wide.
            this._numChunksWide = this._mapWidth / MAX_WIDTH;
            if (this._mapWidth % MAX_WIDTH != 0)
            {
                this._numChunksWide++;
            }
            this._numChunksTall = this._mapHeight / MAX_WIDTH;
            if (this._mapHeight % MAX_WIDTH != 0)
            {
                this._numChunksTall++;
            }

            this._minimapChunks = new MinimapChunk[this._numChunksTall, this._numChunksWide];

            // The loop variables count chunks, not tiles, and every slot is filled with a blank
            // chunk that knows its own grid position.
            for (int tileX = 0; tileX < this._numChunksWide; tileX++)
			{
                for (int tileY = 0; tileY < this._numChunksTall; tileY++)
                {
                    MinimapChunk minimapChunk = new MinimapChunk(graphicsDevice, MAX_WIDTH, tileX, tileY);
                    this._minimapChunks[tileY, tileX] = minimapChunk;
                }
            }
            this._camera = new SignsOfLife.Camera.Camera2D();
        }

        /// <summary>
        /// Used by deserialization; it recomputes the chunk counts from the map size and adopts the
        /// given grid as is, so the grid must be sized [numChunksTall, numChunksWide].
        /// </summary>
        public Minimap(GraphicsDevice graphicsDevice, int mapWidth, int mapHeight, MinimapChunk[,] minimapChunks, Guid mapGUID)
        {
            this.MapGUID = mapGUID;
            this._mapWidth = mapWidth;
            this._mapHeight = mapHeight;
            this._numChunksWide = mapWidth / MAX_WIDTH;

            if (mapWidth % MAX_WIDTH != 0)
            {
                this._numChunksWide++;
            }

            this._numChunksTall = mapHeight / MAX_WIDTH;

            if (mapHeight % MAX_WIDTH != 0)
            {
                this._numChunksTall++;
            }

            this._minimapChunks = minimapChunks;
            this._camera = new SignsOfLife.Camera.Camera2D();
        }

        public void Update(GameTime gameTime)
        {
            // Only after a Draw: the delay is reduced by this frame's elapsed time, and once it
            // reaches zero up to 10 dirty chunks are uploaded. Any upload restarts the one-second
            // wait, so a burst of edits is pushed out in batches.
            if (this._currentlyDrawing)
            {
                this._currentlyDrawing = false;
                if (this._updateDelayRemainingMS > 0)
                {
                    this._updateDelayRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
                }

                int chunksAlreadyUpdated = 10;
                if (this._updateDelayRemainingMS <= 0)
                {
                    foreach (MinimapChunk chunk in this._minimapChunks)
                    {
                        if (chunk.Dirty)
                        {
                            chunk.UpdateTexture();
                            chunk.Dirty = false;
                            this._updateDelayRemainingMS = 1000;
                            chunksAlreadyUpdated--;
                            if(chunksAlreadyUpdated <= 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // scanner minimap stuff
            if (SpaceGame._playerEntity._wristScanner != null)
            {
                SpaceGame._playerEntity._wristScanner.UpdateScanRange();

                // draw new area of minimap unveiled
                int scanTileRange = SpaceGame._playerEntity._wristScanner._newScanTileRange;

                // World pixels are divided by 32 to get tile coordinates, the same scale used for
                // the camera in Draw.
                int playerTileX = (int)(SpaceGame._playerEntity.CurGlobalCenter.X / 32);
                int playerTileY = (int)(SpaceGame._playerEntity.CurGlobalCenter.Y / 32);
                int left = playerTileX - scanTileRange;
                int top = playerTileY - scanTileRange;
                // Reveals the scanned area gradually: each Update samples scanTileRange / 10
                // random tiles from the square around the player, so a range of 50 paints 5 tiles
                // per frame, with X offsets 0..99, covering player-50 to player+49.
                for (int ii = 0; ii < scanTileRange / 10; ii++)
                {
                    int randomTileX = left + SignsOfLife.Utils.MathUtils.random.Next(scanTileRange * 2);
                    int randomTileY = top + SignsOfLife.Utils.MathUtils.random.Next(scanTileRange * 2);
                    // Only Y is range-checked here; X may fall outside the map because SetColor
                    // wraps it with MathUtils.LoopInt against the map width. The isWithin test
                    // then trims the square sample down to the scan radius.
                    if (randomTileY >= 0 && randomTileY < this._mapHeight)
                    {
                        if (SignsOfLife.Utils.GeomUtils.isWithin(playerTileX, playerTileY, randomTileX, randomTileY, scanTileRange))
                        {
                            // Tiles that block grabbing are painted HotPink and all others are
                            // cleared to Transparent, so a revealed area shows only the blocking
                            // tiles.
                            if (SpaceGame._playerEntity.Map.IsTileBlockingGrab(randomTileX, randomTileY))
                            {
                                SetColor(randomTileX, randomTileY, Color.HotPink);
                            }
                            else
                            {
                                SetColor(randomTileX, randomTileY, Color.Transparent);
                            }
                        }
                    }
                }
            }
        }

        public int GetWidth()
        {
            // Returns the map size in tiles. With a width of 1100 it gives 1100.
            return this._mapWidth;
        }

        public int GetHeight()
        {
            // Returns the map height in tiles.
            return this._mapHeight;
        }

        public void Draw(SpriteBatch spriteBatch, Rectangle drawRect, bool drawPOIs, bool drawBackpacks, bool drawPlayers, bool additiveIcons)
        {
            // Centres the map in the given rectangle with no drag offset and clips to the same
            // rectangle.
            this.Draw(spriteBatch, new Vector2(drawRect.X + drawRect.Width / 2, drawRect.Y + drawRect.Height / 2), drawRect, drawPOIs, drawBackpacks, drawPlayers, additiveIcons, 0, 0);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 screenDrawPosition, Rectangle screenBounds, bool drawPOIS, bool drawBackpacks, bool drawPlayers, bool additiveIcons, int tileDragOffsetX = 0, int tileDragOffsetY = 0)
        {
            // Marks this frame as drawn so the next Update may upload dirty chunk textures.
            this._currentlyDrawing = true;
            // The camera works in tile units: the player's pixel position / 32, shifted by any
            // tile drag the caller applies.
            this.GetCamera().Pos = new Vector2(SpaceGame._playerEntity.CurGlobalCenter.X / 32 + tileDragOffsetX, SpaceGame._playerEntity.CurGlobalCenter.Y / 32 + tileDragOffsetY);

            Vector2 distancePreTransform = this.GetCamera().Pos;
            // Gap between the world point under screenDrawPosition and the camera position, scaled
            // by zoom into screen pixels; the extra translation in the matrix moves the player to
            // screenDrawPosition rather than the camera's own centre.
            Vector2 tileDraggingOffset = this.GetCamera().ScreenToWorld(screenDrawPosition) - distancePreTransform;
            tileDraggingOffset = tileDraggingOffset * this.GetCamera().Zoom;

            spriteBatch.Begin(SpriteSortMode.Deferred,
                null,
                SamplerState.PointClamp,
                null,
                SignsOfLife.Graphics._scissorRasterizerState,
                null,
                this.GetCamera().get_transformation() *
                Matrix.CreateTranslation(new Vector3(tileDraggingOffset.X, tileDraggingOffset.Y, 0)));
            // The device scissor rectangle is saved and restored after each batch, so the caller's
            // clipping is unchanged once Draw returns.
            Rectangle originalRect = spriteBatch.GraphicsDevice.ScissorRectangle;
            spriteBatch.GraphicsDevice.ScissorRectangle = screenBounds;

            // Number of extra chunk columns drawn past each side to cover the view at the current
            // zoom; a 400-pixel-wide view at zoom 2 gives (int)(400 / 512 / 2) + 1 = 1.
            int numChunksRight = (int)((screenBounds.Width / (float)(MAX_WIDTH) / this.GetCamera().Zoom)) + 1;

            int drawnChunks = 0;
            // Columns run from -numChunksRight to numChunksWide + numChunksRight - 1 and each is
            // folded back into 0..numChunksWide-1, so the map repeats left and right. Rows are not
            // wrapped.
            for (int ii = -numChunksRight; ii < this._numChunksWide + numChunksRight; ii++)
            {
                int textureCoordinateX = ii;
                while (textureCoordinateX < 0)
                {
                    textureCoordinateX += this._numChunksWide;
                }
                while (textureCoordinateX >= this._numChunksWide)
                {
                    textureCoordinateX -= this._numChunksWide;
                }

                for (int jj = 0; jj < this._numChunksTall; jj++)
                {
                    int textureCoordinateY = jj;

                    // Chunks are drawn at their unwrapped world position, so a column at ii = -1
                    // shows the last real chunk just left of the map's start.
                    Vector2 chunkUpperLeftPos = new Vector2(ii * MAX_WIDTH, jj * MAX_WIDTH);
                    Vector2 singleMapDraggingOffset = tileDraggingOffset / this.GetCamera().Zoom;
                    // Culling test only: the screen-space drag offset is divided back by zoom to
                    // get world units, and the chunk is drawn only if its camera-transformed
                    // rectangle overlaps screenBounds.
                    Rectangle chunkBounds = new Rectangle((int)(chunkUpperLeftPos.X + singleMapDraggingOffset.X), (int)(chunkUpperLeftPos.Y + singleMapDraggingOffset.Y), MAX_WIDTH, MAX_WIDTH);
                    Rectangle chunkScreenBounds = this.GetCamera().WorldToScreen(chunkBounds);
                    Rectangle chunkIntersect = Rectangle.Intersect(chunkScreenBounds, screenBounds);
                    if (chunkIntersect.Width > 0 && chunkIntersect.Height > 0)
                    {
                        MinimapChunk mapChunk = this._minimapChunks[textureCoordinateY, textureCoordinateX];
                        if (mapChunk != null)
                        {
                            mapChunk.Draw(spriteBatch, chunkUpperLeftPos);
                        }
                        drawnChunks++;
                    }
                }
            }
            spriteBatch.End();
            spriteBatch.GraphicsDevice.ScissorRectangle = originalRect;

            // Markers go in a second batch without the camera matrix, because DrawPOI2 converts
            // positions to screen space itself; only the drag translation is kept. The two
            // branches differ only in using additive blending.
            if (additiveIcons)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred,
                    BlendState.Additive,
                    null,
                    null,
                    SignsOfLife.Graphics._scissorRasterizerState,
                    null,
                    Matrix.CreateTranslation(new Vector3(tileDraggingOffset.X, tileDraggingOffset.Y, 0)));

                spriteBatch.GraphicsDevice.ScissorRectangle = screenBounds;

                this.DrawDifferentPOIs(spriteBatch, screenDrawPosition, screenBounds, drawPOIS, drawBackpacks, drawPlayers, tileDraggingOffset);

                spriteBatch.End();

                spriteBatch.GraphicsDevice.ScissorRectangle = originalRect;
            }
            else
            {
                spriteBatch.Begin(SpriteSortMode.Deferred,
                    null,
                    null,
                    null,
                    SignsOfLife.Graphics._scissorRasterizerState,
                    null,
                    Matrix.CreateTranslation(new Vector3(tileDraggingOffset.X, tileDraggingOffset.Y, 0)));

                spriteBatch.GraphicsDevice.ScissorRectangle = screenBounds;

                this.DrawDifferentPOIs(spriteBatch, screenDrawPosition, screenBounds, drawPOIS, drawBackpacks, drawPlayers, tileDraggingOffset);

                spriteBatch.End();

                spriteBatch.GraphicsDevice.ScissorRectangle = originalRect;
            }
        }


        /// <summary>
        /// Draws every marker layer into a batch the caller has already begun. Positions arrive in
        /// world pixels and offset is the screen translation the batch also applies.
        /// </summary>
        public void DrawDifferentPOIs(SpriteBatch spriteBatch, Vector2 screenDrawPosition, Rectangle screenBounds, bool drawPOIS, bool drawBackpacks, bool drawPlayers, Vector2 offset, bool outline = false)
        {
            // The local player's marker is drawn directly at the player's feet with its origin at
            // the bottom centre, so it sits above that point. Unlike the other markers it never
            // turns into an edge arrow.
            if (drawPlayers)
            {
                // draw player
                Vector2 poiGlobalPos = (SpaceGame._playerEntity.CurGlobalCenter + new Vector2(0, SpaceGame._playerEntity.Height / 2)) / 32;
                Vector2 playerScreenPos = this.GetCamera().WorldToScreen(poiGlobalPos);

                Texture2D xnaTex = SpaceGame._playerEntity.AIEntity._texture;
                Rectangle indicator = SpaceGame._playerEntity.AIEntity._playerIndicator;
                spriteBatch.Draw(xnaTex, playerScreenPos, indicator, Color.White, 0, new Vector2(indicator.Width / 2, indicator.Height), Vector2.One, SpriteEffects.None, 0);
            }

            if (drawPOIS)
            {
                // signals/outposts etc
                foreach (SignsOfLife.Prefabs.StaticPrefabs.StaticPrefab signal in SpaceGame._playerEntity.Map._signalPrefabs)
                {
                    this.DrawPOI(spriteBatch, screenBounds, signal.GlobalCenter, POIType.GENERIC, offset, outline);
                }
            }

            // Each GPS item is handled by type. A signal decoder needs the player flag, a dropped
            // backpack must belong to this player and needs drawBackpacks, and anything else is a
            // generic marker gated by drawPOIS.
            foreach (SignsOfLife.Entities.Items.InventoryItem item in SpaceGame._playerEntity.Map._gpsItems)
            {
                if (item.NewInventoryItemType == SignsOfLife.Entities.Items.InventoryItemType.SATELLITE_RELAY_SIGNAL_DECODER)
                {
                    // the decoder shows up on the map once the player has noticed it
                    if (SpaceGame._playerEntity.GetFlagValue("NoticedSignalDecoder"))
                    {
                        this.DrawPOI(spriteBatch, screenBounds, item.GetGlobalCenter(), POIType.SIGNAL_DECODER, offset, outline);
                    }
                }
                else if (item.NewInventoryItemType == SignsOfLife.Entities.Items.InventoryItemType.DROPPED_BACKPACK)
                {
                    if ((item as SignsOfLife.Entities.Items.Containers.DroppedBackpack).GetPlayer() == SpaceGame._playerEntity.PlayerUUID)
                    {
                        // only show your own backpacks
                        if (drawBackpacks)
                        {
                            this.DrawPOI(spriteBatch, screenBounds, item.GetGlobalCenter(), POIType.BACKPACK, offset, outline);
                        }
                    }

                }
                else
                {
                    if (drawPOIS)
                    {
                        this.DrawPOI(spriteBatch, screenBounds, item.GetGlobalCenter(), POIType.GENERIC, offset, outline);
                    }
                }
            }

            if (drawPlayers)
            {
                // Other players are marked through DrawPOI, so they can appear as edge arrows; the
                // local player is skipped because it was drawn above.
                foreach (PlayerEntity positionalEntity in SpaceGame.GetAllPlayers())
                {
                    if (positionalEntity != SpaceGame._playerEntity)
                    {
                        this.DrawPOI(spriteBatch, screenBounds, positionalEntity.CurGlobalCenter, POIType.PLAYER, offset, outline);
                    }
                }
            }
        }

        /// <summary>
        /// Picks which horizontal copy of the POI to draw, drops it if too far away, and turns the
        /// distance into the size factor that DrawPOI2 uses for edge arrows.
        /// </summary>
        public void DrawPOI(SpriteBatch spriteBatch, Rectangle screenBounds, Vector2 poiGlobalPos, POIType poiType, Vector2 offset, bool outline = false)
        {
            // The centre of the view, minus the screen offset and mapped through the camera, gives
            // the world tile the view is centred on. Distances below compare in pixels, hence the
            // * 32.
            Vector2 curCameraPos = new Vector2(screenBounds.X + screenBounds.Width / 2, screenBounds.Y + screenBounds.Height / 2);
            curCameraPos = GetCamera().ScreenToWorld(curCameraPos - offset);

            Vector2 poiGlobalDrawPosition = poiGlobalPos;
            
            // when we cross the boundary from tile 255 to tile 0, we need to use the constructed tile at either tile 256 or -1 to render the indicator so it doesn't wink out of existence
            Vector2 poiGlobalLeftPosOffset = poiGlobalPos + new Vector2((SpaceGame._map.GetNumCols() * 32), 0);
            Vector2 poiGlobalRightPosOffset = poiGlobalPos - new Vector2((SpaceGame._map.GetNumCols() * 32), 0);
            
            // The POI is tested at its real position and one map width to either side, and the
            // nearest copy wins. With 1024 columns (32768 px), a POI at x = 100 seen from x =
            // 32700 is drawn at 32868, 168 px away, instead of 32600 px away.
            float dist1 = Utils.GeomUtils.distance(poiGlobalPos, curCameraPos * 32);

            float dist2 = Utils.GeomUtils.distance(poiGlobalRightPosOffset, curCameraPos * 32);
            if (dist2 < dist1)
            {
                dist1 = dist2;
                poiGlobalDrawPosition = poiGlobalRightPosOffset;
            }
            
            dist2 = Utils.GeomUtils.distance(poiGlobalLeftPosOffset, curCameraPos * 32);
            if (dist2 < dist1)
            {
                dist1 = dist2;
                poiGlobalDrawPosition = poiGlobalLeftPosOffset;
            }

            // Generic, decoder and player markers vanish beyond 2000 tiles; backpacks stay visible
            // across a whole map width.
            float maxTileDistanceForIndicator = 2000 * 32;
            if (poiType == POIType.BACKPACK)
            {
                maxTileDistanceForIndicator = this._mapWidth * 32;
            }

            if (dist1 > maxTileDistanceForIndicator)
            {
                return;
            }

            // Linear fade from 1.5 at distance 0 down to 0 at the limit; half the limit gives
            // 0.75. DrawPOI2 caps it at 1 and uses it as sprite scale.
            float result = 1 - (dist1 / maxTileDistanceForIndicator);
            this.DrawPOI2(spriteBatch, screenBounds, poiGlobalDrawPosition, poiType, offset, outline, result * 1.5f);
        }

        /// <summary>
        /// Converts the world-pixel position to screen space, picks the sprite for the POI type,
        /// and pins off-screen markers to the nearest edge as a rotated arrow. It returns false
        /// only when the size factor is zero or below, so nothing is drawn.
        /// </summary>
        public bool DrawPOI2(SpriteBatch spriteBatch, Rectangle screenBounds, Vector2 poiGlobalPos, POIType poiType, Vector2 offset, bool outline, float visibilityPercent = 1)
        {
            Vector2 poiScreenPos = GetCamera().WorldToScreen(poiGlobalPos / 32);
            Texture2D xnaTex = SpaceGame._playerEntity.AIEntity._texture;
            Rectangle indicator = Rectangle.Empty;
            // The blue arrow is the default and stays in use for generic POIs.
            Rectangle arrow = SpaceGame._playerEntity.AIEntity._blueArrow;
            Color poiColor = Color.White;
            float visibility = visibilityPercent;
            switch (poiType)
            {
                case POIType.GENERIC:
                    indicator = SpaceGame._playerEntity.AIEntity._POIIndicator;
                    break;
                case POIType.BACKPACK:
                    if (outline)
                    {
                        indicator = SpaceGame._playerEntity.AIEntity._backpackIndicatorOutline;
                    }
                    else
                    {
                        indicator = SpaceGame._playerEntity.AIEntity._backpackIndicator;
                    }
                    arrow = SpaceGame._playerEntity.AIEntity._greenArrow;
                    // Backpacks and the decoder ignore distance and are always drawn at full size.
                    visibility = 1;
                    break;
                case POIType.SIGNAL_DECODER:
                    indicator = SpaceGame._playerEntity.AIEntity._POIIndicatorKey;
                    visibility = 1;
                    // A new random colour is chosen on every draw, so the decoder marker flickers.
                    poiColor = new Color(Utils.MathUtils.random.Next(255), Utils.MathUtils.random.Next(255), Utils.MathUtils.random.Next(255));
                    break;
                case POIType.PLAYER:
                    indicator = SpaceGame._playerEntity.AIEntity._playerIndicator;
                    arrow = SpaceGame._playerEntity.AIEntity._yellowArrow;
                    break;
            }

            if (visibility <= 0)
            {
                return false;
            }

            Vector2 indicatorPos = new Vector2(indicator.Width / 2, indicator.Height / 2);
            double rotation = 0;
            bool arrowDrawn = false;

            // find the real draw position after applying the offset if needed
            Vector2 realDrawPosition = poiScreenPos + offset;

                // hacky way to add padding to where we start drawing the arrows, the calculations give us 1 extra pixel to move inward from the top and left of the screen. not sure why, because visually we can see that the indicator is displayed entirely on screen before being replaced with an arrow
                if (realDrawPosition.X < screenBounds.X + indicator.Width / 2)
                {
                    // Off the left edge: switch to the arrow, point it left with rotation pi, and
                    // pin it half an arrow width inside the edge.
                    indicator = arrow;
                    indicatorPos.X = indicator.Width / 2;
                    indicatorPos.Y = indicator.Height / 2;
                    rotation = Math.PI;
                    realDrawPosition.X = screenBounds.X + indicator.Width / 2;
                    arrowDrawn = true;
                }
                // Off the right edge, that is the centre is past right - width / 2: pin it at
                // right - width / 2 pointing right. Once a check has swapped in the arrow, later
                // checks use the arrow's size.
                if (realDrawPosition.X + indicator.Width > screenBounds.X + screenBounds.Width + indicator.Width / 2)
                {
                    indicator = arrow;
                    indicatorPos.X = indicator.Width / 2;
                    indicatorPos.Y = indicator.Height / 2;
                    rotation = 0;
                    realDrawPosition.X = screenBounds.X + screenBounds.Width - indicator.Width + indicator.Width / 2;
                    arrowDrawn = true;
                }
                // The vertical checks run last, so a marker past a corner keeps the up or down
                // rotation while both axes stay pinned.
                if (realDrawPosition.Y < screenBounds.Y + indicator.Height / 2)
                {
                    indicator = arrow;
                    indicatorPos.X = indicator.Width / 2;
                    indicatorPos.Y = indicator.Height / 2;
                    rotation = -(Math.PI / 2);
                    realDrawPosition.Y = screenBounds.Y + indicator.Height / 2;
                    arrowDrawn = true;
                }
                if (realDrawPosition.Y + indicator.Height > screenBounds.Y + screenBounds.Height + indicator.Height / 2)
                {
                    indicator = arrow;
                    indicatorPos.X = indicator.Width / 2;
                    indicatorPos.Y = indicator.Height / 2;
                    rotation = Math.PI / 2;
                    realDrawPosition.Y = screenBounds.Y + screenBounds.Height - indicator.Height + indicator.Height / 2;
                    arrowDrawn = true;
                }

            // A marker inside the view is drawn at full size; only edge arrows shrink with
            // distance.
            if (!arrowDrawn)
            {
                visibility = 1;
            }

            if (visibility > 1)
            {
                visibility = 1;
            }

            // don't double apply the offset
            poiScreenPos = realDrawPosition - offset;

            // The visibility factor is passed as the uniform scale, so distant POIs show as
            // smaller arrows.
            spriteBatch.Draw(xnaTex, poiScreenPos, indicator, poiColor, (float)rotation, indicatorPos, visibility, SpriteEffects.None, 0);
            return true;
        }

        /// <summary>
        /// tileX may be outside 0.._mapWidth-1 and is wrapped first. tileY must lie within the map
        /// height, as Update checks before calling.
        /// </summary>
        public void SetColor(int tileX, int tileY, Color color)
        {
            tileX = SignsOfLife.Utils.MathUtils.LoopInt(this._mapWidth, tileX);
            // Integer division selects the chunk; for example tile 1030 / 512 = chunk 2. The chunk
            // then subtracts its own origin to find the local pixel.
            int textureCoordinateX = this.ConvertToTextureCoordinate(tileX);
            int textureCoordinateY = this.ConvertToTextureCoordinate(tileY);
            this._minimapChunks[textureCoordinateY, textureCoordinateX].SetColor(tileX, tileY, color);
        }

        private int ConvertToTextureCoordinate(int tileX)
        {
            return tileX / MAX_WIDTH;
        }

        private static int CountChunks(int size)
        {
            // Ceiling division that matches the constructors' chunk counts, used to check
            // deserialized headers; for example 1024 gives 2 and 1025 gives 3.
            return size / MAX_WIDTH + (size % MAX_WIDTH != 0 ? 1 : 0);
        }

        public SignsOfLife.Camera.Camera2D GetCamera()
        {
            return this._camera;
        }

        /// <summary>
        /// Layout: map width, map height, chunks wide, chunks tall, chunk count, then each chunk's
        /// record in column-major order (X outer, Y inner), then the 16 GUID bytes.
        /// DeserializeByteArray reads exactly this order.
        /// </summary>
        public byte[] SerializeToByteArray()
        {
            byte[] byteArray;
            using (MemoryStream memStream = new MemoryStream())
            {
                using (BinaryWriter binWriter = new BinaryWriter(memStream))
                {
                    binWriter.Write(this._mapWidth);
                    binWriter.Write(this._mapHeight);
                    binWriter.Write(this._numChunksWide);
                    binWriter.Write(this._numChunksTall);
                    binWriter.Write(this._numChunksTall * this._numChunksWide);
                    for (int ii = 0; ii < this._numChunksWide; ii++)
                    {
                        for (int jj = 0; jj < this._numChunksTall; jj++)
                        {
                            this._minimapChunks[jj, ii].Serialize(binWriter);
                        }
                    }
                    binWriter.Write(this.MapGUID.ToByteArray());
                }

                byteArray = memStream.ToArray();
            }

            return byteArray;
        }

        /// <summary>
        /// Builds and returns a new Minimap from SerializeToByteArray output; this instance is not
        /// changed. Malformed headers raise InvalidDataException before any large allocation.
        /// </summary>
        public Minimap DeserializeByteArray(GraphicsDevice graphicsDevice, byte[] byteArray)
        {
            Minimap minimap;
            using (MemoryStream memStream = new MemoryStream(byteArray))
            {
                using (BinaryReader binReader = new BinaryReader(memStream))
                {
                    int mapWidth = binReader.ReadInt32();
                    int mapHeight = binReader.ReadInt32();
                    int numChunksWide = binReader.ReadInt32();
                    int numChunksTall = binReader.ReadInt32();
                    // The stored chunk counts must match the ceiling of the stored size; for
                    // example width 1100 must come with 3 chunks wide.
                    if (mapWidth < 0 || mapHeight < 0 || numChunksWide != CountChunks(mapWidth) || numChunksTall != CountChunks(mapHeight))
                    {
                        throw new InvalidDataException("Minimap dimensions do not match its chunk counts.");
                    }
                    int numChunks = binReader.ReadInt32();
                    // every chunk record starts with four 32-bit values
                    if ((long)numChunks != (long)numChunksTall * numChunksWide || (long)numChunks * 16 > memStream.Length - memStream.Position)
                    {
                        throw new InvalidDataException("Minimap chunk count is invalid.");
                    }
                    MinimapChunk[,] minimapChunks = new MinimapChunk[numChunksTall, numChunksWide];
                    for (int ii = 0; ii < numChunks; ii++)
                    {
                        MinimapChunk mapChunk = MinimapChunk.Deserialize(graphicsDevice, binReader);
                        // Each chunk is placed by its own stored position, so record order does
                        // not matter. A repeated position overwrites the earlier chunk and an
                        // unfilled slot stays null, which Draw skips.
                        if (mapChunk.ChunkX < 0 || mapChunk.ChunkX >= numChunksWide || mapChunk.ChunkY < 0 || mapChunk.ChunkY >= numChunksTall)
                        {
                            throw new InvalidDataException("Minimap chunk position is out of range.");
                        }
                        minimapChunks[mapChunk.ChunkY, mapChunk.ChunkX] = mapChunk;
                    }

                    // The GUID is the last 16 bytes, written after all chunk records.
                    byte[] byteCode = binReader.ReadBytes(16);
                    Guid guid = new Guid(byteCode);
                    minimap = new Minimap(graphicsDevice, mapWidth, mapHeight, minimapChunks, guid);
                }
            }
            return minimap;
        }
    }
}
