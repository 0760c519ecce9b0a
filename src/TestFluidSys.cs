/*
 * Drives and debug-draws a block-based water simulation on a tile map. The constructor builds a
 * FluidCellSimulation over the map and hooks foreground tile changes. setFluidState seeds or
 * refills cells, and Update steps the simulation on each call, with a periodic Refresh. The
 * simulation's m_grid maps each tile to an index in its fluid list, or -1 for no fluid, and every
 * drawing method reads mass through that indirection. There are four separate draw paths:
 * drawBlocky and drawNew draw bottom-filled tiles around a screen centre, draw scales sprites by
 * mass and can add thin wall strips, and DrawNewer draws in world pixels through scissor clipping
 * in DrawFluidTile.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife
{
    class TestFluidSys
    {
        /// <summary>
        /// Tile size in pixels, used to turn world positions into tile indices and back. Some code
        /// here uses the literal 32 instead: the screen remainders, all of DrawFluidTile and the
        /// sprite origins in draw. Those parts assume these fields stay at 32.
        /// </summary>
        public static int TILE_WIDTH = 32;
        public static int TILE_HEIGHT = 32;

        /// <summary>
        /// Map whose tile-change event feeds TileChanged. setFluidState, drawBlocky and drawNew
        /// bound-check against this map, while draw and DrawNewer use the map passed to them.
        /// </summary>
        Map _gamemap;
        Texture2D _watertexture;
        SpriteFont spriteFont;

        /// <summary>
        /// Holds m_grid, a per-tile index into the fluid list (-1 means no fluid), and the fluid
        /// list of FluidBlock entries that hold Mass, Stable, Change and the displayed side masses.
        /// </summary>
        BlockFluidSystem.FluidCellSimulation fluidsim;

        /// <summary>
        /// Counts Update calls since the last Refresh of the simulation.
        /// </summary>
        int delayupdate;
        
        /// <summary>
        /// World-pixel position of the screen's top-left corner. drawBlocky, drawNew and draw set
        /// it to the view centre minus half the screen size.
        /// </summary>
        public Vector2 _screenGameFieldPosition = new Vector2(0, 0);
        /// <summary>
        /// Attaches TileChanged to the map's foreground tile event, then creates the simulation
        /// over the same map with a single fluid named Water and loads the textures used by
        /// DrawFluidTile.
        /// </summary>
        public TestFluidSys(Map map)
        {
            _watertexture = ContentHandler.GetTexture("water_anim_sheet");
            spriteFont = ContentHandler.GetFont("Font");

            _gamemap = map;
            _gamemap.ForegroundTileChanged.TileChange += TileChanged;

            fluidsim = new BlockFluidSystem.FluidCellSimulation(new BlockFluidSystem.Fluid("Water"), map);
            _waterFullTile = ContentHandler.GetTexture("Sprites/waterTestFullTile");
            _waterSlope = ContentHandler.GetTexture("Sprites/waterTestSlope");
        }
        /// <summary>
        /// When a foreground tile is set to 0, its grid cell is set to -1 so no block is linked to
        /// it. The fluid list itself is not touched here, so the count drawBlocky reports does not
        /// go down.
        /// </summary>
        public void TileChanged(Object fluidmap, TileChangeEventArgs t)
        {
            if(t.TileValue == 0)
            {
                fluidsim.m_grid[t.X, t.Y] = -1;
            }
        }

        /// <summary>
        /// Puts fluid at a tile. An empty cell (-1) gets a new FluidBlock appended to the list. A
        /// cell already linked to a block has Mass, OldMass and NewMass all set to 1. Grid values
        /// below -1 are left unchanged.
        /// </summary>
        public void setFluidState(int tX, int tY, float val)
        {

            // The row must lie inside the map and the tile must be air. The column range is
            // checked before m_grid is indexed.
            if(tY >= 0 && tY < _gamemap.GetNumRows() && _gamemap.GetTileUnsafe(tX,tY).IsAir())
            {
                if (tX >= 0 && tX < _gamemap.GetNumCols())
                {
                    if (fluidsim.m_grid[tX, tY] == -1)
                    {
                        // The new block's index is its position at the end of the list, so the
                        // grid entry stays valid only while the list is appended to and not
                        // reordered.
                        fluidsim.fluid.Add(new BlockFluidSystem.FluidBlock(new Point(tX, tY)));
                        fluidsim.m_grid[tX, tY] = fluidsim.fluid.Count - 1;
                    }
                    else
                    {
                        if (fluidsim.m_grid[tX, tY] > -1)
                        {
                            // The chained assignment sets all three mass fields to 1 at once, a
                            // full tile with no pending change.
                            fluidsim.fluid[fluidsim.m_grid[tX, tY]].OldMass = fluidsim.fluid[fluidsim.m_grid[tX, tY]].Mass = fluidsim.fluid[fluidsim.m_grid[tX, tY]].NewMass = 1f;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Steps the simulation once per call and calls Refresh on every 180th call. timeStep is
        /// not used here; only gameTime reaches the simulation.
        /// </summary>
        public void Update(float timeStep, GameTime gameTime)
        {
            delayupdate++;
            fluidsim.Update(gameTime);
            // The counter resets to zero right after the refresh, so the cycle repeats every 180
            // calls.
            if (delayupdate == 180)
            {
                fluidsim.Refresh();
                delayupdate = 0;
            }
        }
        /// <summary>
        /// Textures drawn by DrawFluidTile, loaded in the constructor.
        /// </summary>
        Texture2D _waterFullTile, _waterSlope;

        /// <summary>
        /// Draws the fluid near the view centre as bottom-filled tiles and writes a label over each
        /// fluid cell: its stability, its rounded change, or a marker. It also writes the total
        /// fluid list count.
        /// </summary>
        public void drawBlocky(SpriteBatch spriteBatch, float rtPosX, float rtPosY, int rtWidth, int rtHeight, int screenWidth, int screenHeight, Map map)
        {
            // View centre in world pixels: the render target's position plus half its size.
            Vector2 mapCenter = new Vector2(rtPosX + rtWidth * 0.5f, rtPosY + rtHeight * 0.5f);

            _screenGameFieldPosition.X = (float)(mapCenter.X - screenWidth / 2f);
            _screenGameFieldPosition.Y = (float)(mapCenter.Y - screenHeight / 2f);

            //Calc map center tile
            int screenCenterX = (int)Math.Floor((mapCenter.X / TILE_WIDTH));
            int screenCenterY = (int)Math.Floor((mapCenter.Y / TILE_HEIGHT));

            //Calc the amount of tile to the left and right to the center tile
            int numOfTileLeft = (int)Math.Floor((double)((screenWidth / 2) / TILE_WIDTH));
            int numOfTileUp = (int)Math.Floor((double)((screenHeight / 2) / TILE_HEIGHT));

            //Calc the amount of tile relative to the screen (Partial tile included)
            int tileWidth = screenWidth / TILE_WIDTH;
            int tileHeight = screenHeight / TILE_HEIGHT;

            int tileDrawOffSetXBonus = 0;
            int tileDrawOffSetYBonus = 0;

            int screenModX = screenWidth % 32;
            int screenModY = screenHeight % 32;


            // With an even number of whole tiles across, the centre falls on a tile boundary, so
            // one fewer tile goes to the left. With an odd count the centre falls mid-tile, so the
            // draw shifts by half a tile. At 1280 pixels, 40 tiles is even, so numOfTileLeft
            // becomes 19 and the bonus stays 0. At 800 pixels, 25 tiles is odd, so the bonus
            // becomes 16.
            if (tileWidth % 2 == 0) //Even
            {
                numOfTileLeft--;
            }
            else //Not Even
            {
                tileDrawOffSetXBonus = TILE_WIDTH / 2;
            }

            if (tileHeight % 2 == 0) //Even
            {
                numOfTileUp--;
            }
            else //Not Even
            {
                tileDrawOffSetYBonus = TILE_HEIGHT / 2;
            }

            // Half of the screen width's remainder against the tile size, for screens that are not
            // a multiple of 32. An 810-pixel width leaves 10, so the bonus drops by 5.
            tileDrawOffSetXBonus -= screenModX / 2;
            tileDrawOffSetYBonus -= screenModY / 2;

            // Two extra tiles on the start side and three on the end side cover partial tiles at
            // the edges while scrolling. At 1280 pixels wide with centre tile 50, columns 29
            // through 71 are visited, 43 in total.
            int startTileX = screenCenterX - numOfTileLeft - 2;//amount of tile needed based on the window
            int startTileY = screenCenterY - numOfTileUp - 2;//amount of tile needed based on the window
            int endTileX = screenCenterX + numOfTileLeft + 3;//amount of tile needed based on the window
            int endTileY = screenCenterY + numOfTileUp + 3;//amount of tile needed based on the window

            /*Allow us the bake the perfect scrolling offset. This will make sure that no tile will ever be offset the wrond way preventing jittering*/
            float tileModOffsetUp = (float)Math.Floor(mapCenter.X % TILE_WIDTH);
            float tileModOffsetLeft = (float)Math.Floor(mapCenter.Y % TILE_HEIGHT);

            // The C# remainder keeps the sign of the dividend, so a centre at x = -10 gives -10.
            // It is turned into 32 - 10 = 22, the centre's offset within its tile counted from the
            // tile's left edge.
            if (tileModOffsetUp < 0)
            {
                tileModOffsetUp = TILE_WIDTH - Math.Abs(tileModOffsetUp);
            }
            if (tileModOffsetLeft < 0)
            {
                tileModOffsetLeft = TILE_HEIGHT - Math.Abs(tileModOffsetLeft);
            }
            /*END*/

            /*Normal drawing of the tile around the player*/
           
            
            int drawTileX = -1;
            // Screen-relative tile counters. They start at -1 so the first visited column and row
            // sit one tile before the screen origin.
            int drawTileY = -1;

            for (int j = startTileY; j < endTileY; j++)
            {
                for (int i = startTileX; i < endTileX; i++)
                {
                    if (i >= 0 && i < _gamemap.GetNumCols() && j >= 0 && j < _gamemap.GetNumRows())//dont read outside the arrays. 
                    {
                        // Screen position of the visited tile: its slot on screen, shifted back by
                        // the centre's sub-tile offset and the even/odd centring bonus.
                        float drawX = (drawTileX * TILE_WIDTH) - tileModOffsetUp - tileDrawOffSetXBonus;//Draw Tile position - Screen position - the orientation to the center of the screen
                        float drawY = (drawTileY * TILE_HEIGHT) - tileModOffsetLeft - tileDrawOffSetYBonus;
                        int tileDrawn = 0;

                        if (fluidsim.m_grid[i, j] > -1 && fluidsim.fluid[fluidsim.m_grid[i, j]].Mass > 0)
                        {
                            float mass = fluidsim.fluid[fluidsim.m_grid[i, j]].Mass;
                            // Mass becomes a pixel height clamped to 2..32. Mass 0.5 gives 16
                            // pixels, mass 0.01 rounds to 0 and is raised to 2, and mass 1.3 gives
                            // 42 and is capped at 32.
                            tileDrawn = Math.Min(Math.Max(2, (int)Math.Round(mass * TILE_HEIGHT)), TILE_HEIGHT);
                            // Rotating by pi about the tile's bottom-right corner flips the source
                            // rectangle up and to the left. The water therefore fills from the
                            // tile's bottom edge upward by tileDrawn pixels.
                            spriteBatch.Draw(_watertexture, new Vector2(drawX + TILE_WIDTH, drawY + TILE_HEIGHT), new Rectangle(0, 0, TILE_WIDTH, tileDrawn), Color.Blue, 3.1415927f, Vector2.Zero, 1.0f, SpriteEffects.None, 0f);
                        }
                        string str;
                        // Label rules: -1 shows nothing, a linked block shows "Stable" or its
                        // change rounded to three places, a block with no mass shows "NUL", and a
                        // grid value below -1 shows "X".
                        if (fluidsim.m_grid[i, j] == -1)
                        {
                            str = "";
                        }
                        else
                        {
                            if (fluidsim.m_grid[i, j] >= 0)
                            {
                                if (fluidsim.fluid[fluidsim.m_grid[i, j]].Stable)
                                {
                                    str = "Stable";
                                }
                                else
                                {

                                    if (fluidsim.fluid[fluidsim.m_grid[i, j]].Mass > 0)
                                    {
                                        str = Math.Abs(Math.Round(fluidsim.fluid[fluidsim.m_grid[i, j]].Change, 3)) + "";
                                    }
                                    else
                                    {
                                        str = "NUL";
                                    }
                                }
                            }
                            else
                            {
                                str = "X";
                            }
                        }
                        // The label is drawn rotated 45 degrees at 0.55 scale, a few pixels inside
                        // the tile's top-left corner.
                        spriteBatch.DrawString(spriteFont, str, new Vector2(drawX + 5, drawY - 3), Color.White, (float)(Math.PI / 4f), Vector2.Zero, 0.55f, SpriteEffects.None, 1f);
                    }
                    // The screen counter advances for every visited column, including those
                    // outside the map, so later tiles keep their screen slot.
                    drawTileX++;
                }
                drawTileX = -1;
                drawTileY++;
            }
            // Reports how many entries the fluid list holds. TileChanged never removes entries, so
            // cleared cells still count.
            spriteBatch.DrawString(spriteFont, fluidsim.fluid.Count.ToString()+ " fluids leaked", new Vector2(45, 65), Color.SaddleBrown, 0, Vector2.Zero, 3, SpriteEffects.None, 1f);
        }
        /// <summary>
        /// Draws fluid in world-pixel coordinates through DrawFluidTile, which clips each sprite
        /// with a scissor rectangle. The device's scissor rectangle is saved first and restored at
        /// the end.
        /// </summary>
        public void DrawNewer(SpriteBatch spriteBatch, float rtPosX, float rtPosY, int rtWidth, int rtHeight, int screenWidth, int screenHeight, Map map)
        {
            var oldScissorRect = spriteBatch.GraphicsDevice.ScissorRectangle;
            // Unlike the other draw methods, rtPosX and rtPosY are taken as the centre directly,
            // with no half-size added.
            int screenCenterX = (int)Math.Floor((rtPosX / TILE_WIDTH));
            int screenCenterY = (int)Math.Floor((rtPosY / TILE_HEIGHT));
            int numOfTileLeft = (int)Math.Floor((double)((screenWidth / 2) / TILE_WIDTH));
            int numOfTileUp = (int)Math.Floor((double)((screenHeight / 2) / TILE_HEIGHT));
            int tileWidth = screenWidth / TILE_WIDTH;
            int tileHeight = screenHeight / TILE_HEIGHT;

            if (tileWidth % 2 == 0) numOfTileLeft--; //Even
            if (tileHeight % 2 == 0) numOfTileUp--; //Even

            // Same tile range as drawBlocky: two extra tiles before the centre span and three
            // after it.
            int startTileX = screenCenterX - numOfTileLeft - 2;//amount of tile needed based on the window
            int startTileY = screenCenterY - numOfTileUp - 2;//amount of tile needed based on the window
            int endTileX = screenCenterX + numOfTileLeft + 3;//amount of tile needed based on the window
            int endTileY = screenCenterY + numOfTileUp + 3;//amount of tile needed based on the window

            int fluidtileoffsetX = -1;
            int fluidtileoffsetY = -1;

            fluidtileoffsetX = -1;
            fluidtileoffsetY = -1;
            float drawX, drawY;
            int length = map.GetNumCols();
            int height = map.GetNumRows();



            for (int j = startTileY; j < endTileY; j++)
            {
                for (int i = startTileX; i < endTileX; i++)
                {
                    // Columns left of zero or past the last column are remapped by
                    // MathUtils.LoopInt with the column count. Rows get no such remapping.
                    int x = i;
                    if (i < 0)
                    {
                        x = MathUtils.LoopInt(length, i);
                    }
                    if (i >= length)
                    {
                        x = MathUtils.LoopInt(length, i);
                    }
                    // Rows outside the map are skipped. Columns are not re-checked after this
                    // point, so x must already lie within the grid.
                    if (j < 0 || j >= height) { fluidtileoffsetX++; continue; }


                    // Only cells linked to a block with positive mass are drawn.
                    if (fluidsim.m_grid[x, j] > -1)
                    {
                        float mapwater = fluidsim.fluid[fluidsim.m_grid[x, j]].Mass;

                        if (mapwater > 0)
                        {
                            // Positions are world pixels taken from the tile index, not screen
                            // slots. DrawFluidTile converts them to screen space only for the
                            // scissor rectangle.
                            drawX = x * TILE_WIDTH;
                            drawY = j * TILE_HEIGHT;
                            DrawFluidTile(ref spriteBatch, x, j, drawX, drawY, Color.White, map, mapwater);
                            

                        }
                    }
                    fluidtileoffsetX++;
                }
                fluidtileoffsetX = -1;
                fluidtileoffsetY++;
            }
            // DrawFluidTile leaves the scissor rectangle set to its last clip, so the saved one is
            // restored here.
            spriteBatch.GraphicsDevice.ScissorRectangle = oldScissorRect;
        }

        /// <summary>
        /// Draws one fluid tile as a full-tile texture clipped by scissor rectangles in world
        /// pixels, converted with the camera's WorldToScreen. Each block's DisplayedLeftMass and
        /// DisplayedRightMass are reset to its mass, then raised from the neighbour above-left,
        /// above-right or directly above when the side is walled. Rows run top to bottom in
        /// DrawNewer, so those neighbours were already updated this frame.
        /// </summary>
        void DrawFluidTile(ref SpriteBatch spriteBatch, int tileLocX, int tileLocY, float drawX, float drawY, Color color, Map map, float fluidMass)
        {
            fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY]].DisplayedLeftMass = fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY]].Mass;
            fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY]].DisplayedRightMass = fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY]].Mass;
            // Mass 0.5 gives 16 pixels. Mass 0.03 gives ceil(0.96) = 1, which the next check turns
            // into 0 so slivers are not drawn.
            int fluidHeight = (int)Math.Ceiling(fluidMass * 32);
            if (fluidHeight <= 1)
            {
                fluidHeight = 0;
            }
            // A full or overfull cell is drawn unclipped within its whole tile.
            if (fluidHeight >= 32)
            {
                Rectangle FluidRectangle = new Rectangle(tileLocX * 32, tileLocY * 32 + (32 - (int)fluidHeight), 32, (int)fluidHeight);
                spriteBatch.GraphicsDevice.ScissorRectangle = SpaceGame.GetCamera().WorldToScreen(FluidRectangle);
                spriteBatch.Draw(_waterFullTile, new Vector2(drawX, drawY), _waterFullTile.Bounds, color);
            }

            {
                Tiles.Tile t = map.GetTileSafe(tileLocX, tileLocY);

                if (map.IsTileWalkable(tileLocX, tileLocY))
                {
                    // The surface is drawn flat when the tile below is solid or holds full fluid.
                    // The clip keeps the bottom fluidHeight pixels of the tile; at 16 pixels that
                    // is the lower half.
                    if (!map.IsTileWalkable(tileLocX, tileLocY + 1) || (IsFluidTile(tileLocX, tileLocY + 1) && GetFluidMass(tileLocX, tileLocY + 1) >= 1))
                    {
                        Rectangle FluidRectangle = new Rectangle(tileLocX * 32, tileLocY * 32 + (32 - (int)fluidHeight), 32, (int)fluidHeight);
                        spriteBatch.GraphicsDevice.ScissorRectangle = SpaceGame.GetCamera().WorldToScreen(FluidRectangle);
                        spriteBatch.Draw(_waterFullTile, new Vector2(drawX, drawY), _waterFullTile.Bounds, color);
                    }
                    // A solid tile to the left lets water cling to the left wall. The strip's
                    // width comes from the displayed left mass of the block above-left, or of the
                    // block directly above.
                    if (!map.IsTileWalkable(tileLocX - 1, tileLocY))
                    {
                        if (tileLocX - 1 >= 0 && tileLocY - 1 >= 0 && IsFluidTile(tileLocX - 1, tileLocY - 1))
                        {
                            float tDisplay = fluidsim.fluid[fluidsim.m_grid[tileLocX - 1, tileLocY - 1]].DisplayedLeftMass;

                            // The cell keeps the larger of its own and its neighbour's displayed
                            // mass, so the value can pass down to cells below in the same frame.
                            if (fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY]].DisplayedLeftMass < tDisplay)
                            {
                                fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY]].DisplayedLeftMass = tDisplay;
                            }

                            // The strip width is the neighbour's displayed mass in pixels,
                            // anchored at the tile's left edge. tDisplay 0.25 gives an 8-pixel
                            // strip.
                            int tHeight = (int)Math.Ceiling(tDisplay * ((float)32));

                            Rectangle FluidRectangle = new Rectangle(tileLocX * 32, tileLocY * 32, tHeight, 32);
                            spriteBatch.GraphicsDevice.ScissorRectangle = SpaceGame.GetCamera().WorldToScreen(FluidRectangle);
                            spriteBatch.Draw(_waterFullTile, new Vector2(drawX, drawY), _waterFullTile.Bounds, color);
                        }

                        // When the tile above is open and holds fluid, its displayed left mass
                        // also feeds this cell's left strip.
                        if (map.IsTileWalkable(tileLocX, tileLocY - 1))
                        {
                            if (tileLocY - 1 >= 0 && IsFluidTile(tileLocX, tileLocY - 1))
                            {
                                float tDisplay = fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY - 1]].DisplayedLeftMass;
                                if (fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY]].DisplayedLeftMass < tDisplay)
                                {
                                    fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY]].DisplayedLeftMass = tDisplay;
                                }

                                int tHeight = (int)Math.Ceiling(tDisplay * ((float)32));

                                Rectangle FluidRectangle = new Rectangle(tileLocX * 32, tileLocY * 32, tHeight, 32);
                                spriteBatch.GraphicsDevice.ScissorRectangle = SpaceGame.GetCamera().WorldToScreen(FluidRectangle);
                                spriteBatch.Draw(_waterFullTile, new Vector2(drawX, drawY), _waterFullTile.Bounds, color);
                            }
                        }
                    }
                    // Mirror of the left-wall case for a solid tile on the right, using
                    // DisplayedRightMass.
                    if (!map.IsTileWalkable(tileLocX + 1, tileLocY))
                    {
                        if (tileLocX + 1 < map.GetNumCols() && tileLocY - 1 >= 0 && IsFluidTile(tileLocX + 1, tileLocY - 1))
                        {
                            float tDisplay = fluidsim.fluid[fluidsim.m_grid[tileLocX + 1, tileLocY - 1]].DisplayedRightMass;
                            if (fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY]].DisplayedRightMass < tDisplay)
                            {
                                fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY]].DisplayedRightMass = tDisplay;
                            }

                            int tHeight = (int)Math.Ceiling(tDisplay * ((float)32));

                            // Right strips are anchored at the tile's right edge. An 8-pixel strip
                            // starts 24 pixels into the tile.
                            Rectangle FluidRectangle = new Rectangle((tileLocX * 32) + (32 - tHeight), tileLocY * 32, tHeight, 32);
                            spriteBatch.GraphicsDevice.ScissorRectangle = SpaceGame.GetCamera().WorldToScreen(FluidRectangle);
                            spriteBatch.Draw(_waterFullTile, new Vector2(drawX, drawY), _waterFullTile.Bounds, color);
                        }
                        if (map.IsTileWalkable(tileLocX, tileLocY - 1))
                        {
                            if (tileLocY - 1 >= 0 && IsFluidTile(tileLocX, tileLocY - 1))
                            {
                                float tDisplay = fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY - 1]].DisplayedRightMass;
                                if (fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY]].DisplayedRightMass < tDisplay)
                                {
                                    fluidsim.fluid[fluidsim.m_grid[tileLocX, tileLocY]].DisplayedRightMass = tDisplay;
                                }

                                int tHeight = (int)Math.Ceiling(tDisplay * ((float)32));

                                Rectangle FluidRectangle = new Rectangle((tileLocX * 32) + (32 - tHeight), tileLocY * 32, tHeight, 32);
                                spriteBatch.GraphicsDevice.ScissorRectangle = SpaceGame.GetCamera().WorldToScreen(FluidRectangle);
                                spriteBatch.Draw(_waterFullTile, new Vector2(drawX, drawY), _waterFullTile.Bounds, color);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the grid links this tile to a block. Grid values below -1 count as no fluid.
        /// </summary>
        public bool IsFluidTile(int tileX, int tileY)
        {
            return fluidsim.m_grid[tileX, tileY] > -1;
        }
        /// <summary>
        /// Expects a tile that IsFluidTile accepts. The condition in DrawFluidTile checks that
        /// first, and &amp;&amp; skips this call otherwise.
        /// </summary>
        public float GetFluidMass(int tileX, int tileY)
        {
            return fluidsim.fluid[fluidsim.m_grid[tileX, tileY]].Mass;
        }
        /// <summary>
        /// Same layout and tile range as drawBlocky, without labels. A cell with positive-mass
        /// fluid directly above is drawn as a full tile, so water columns look solid below their
        /// surface.
        /// </summary>
        public void drawNew(SpriteBatch spriteBatch, float rtPosX, float rtPosY, int rtWidth, int rtHeight, int screenWidth, int screenHeight, Map map)
        {
            Vector2 mapCenter = new Vector2(rtPosX + rtWidth * 0.5f, rtPosY + rtHeight * 0.5f);

            _screenGameFieldPosition.X = (float)(mapCenter.X - screenWidth / 2f);
            _screenGameFieldPosition.Y = (float)(mapCenter.Y - screenHeight / 2f);

            //Calc map center tile
            int screenCenterX = (int)Math.Floor((mapCenter.X / TILE_WIDTH));
            int screenCenterY = (int)Math.Floor((mapCenter.Y / TILE_HEIGHT));

            //Calc the amount of tile to the left and right to the center tile
            int numOfTileLeft = (int)Math.Floor((double)((screenWidth / 2) / TILE_WIDTH));
            int numOfTileUp = (int)Math.Floor((double)((screenHeight / 2) / TILE_HEIGHT));

            //Calc the amount of tile relative to the screen (Partial tile included)
            int tileWidth = screenWidth / TILE_WIDTH;
            int tileHeight = screenHeight / TILE_HEIGHT;

            int tileDrawOffSetXBonus = 0;
            int tileDrawOffSetYBonus = 0;

            int screenModX = screenWidth % 32;
            int screenModY = screenHeight % 32;


            if (tileWidth % 2 == 0) //Even
            {
                numOfTileLeft--;
            }
            else //Not Even
            {
                tileDrawOffSetXBonus = TILE_WIDTH / 2;
            }

            if (tileHeight % 2 == 0) //Even
            {
                numOfTileUp--;
            }
            else //Not Even
            {
                tileDrawOffSetYBonus = TILE_HEIGHT / 2;
            }

            tileDrawOffSetXBonus -= screenModX / 2;
            tileDrawOffSetYBonus -= screenModY / 2;

            int startTileX = screenCenterX - numOfTileLeft - 2;//amount of tile needed based on the window
            int startTileY = screenCenterY - numOfTileUp - 2;//amount of tile needed based on the window
            int endTileX = screenCenterX + numOfTileLeft + 3;//amount of tile needed based on the window
            int endTileY = screenCenterY + numOfTileUp + 3;//amount of tile needed based on the window

            /*Allow us the bake the perfect scrolling offset. This will make sure that no tile will ever be offset the wrond way preventing jittering*/
            float tileModOffsetUp = (float)Math.Floor(mapCenter.X % TILE_WIDTH);
            float tileModOffsetLeft = (float)Math.Floor(mapCenter.Y % TILE_HEIGHT);

            if (tileModOffsetUp < 0)
            {
                tileModOffsetUp = TILE_WIDTH - Math.Abs(tileModOffsetUp);
            }
            if (tileModOffsetLeft < 0)
            {
                tileModOffsetLeft = TILE_HEIGHT - Math.Abs(tileModOffsetLeft);
            }
            /*END*/

            /*Normal drawing of the tile around the player*/


            int drawTileX = -1;
            int drawTileY = -1;

            for (int j = startTileY; j < endTileY; j++)
            {
                for (int i = startTileX; i < endTileX; i++)
                {
                    if (i >= 0 && i < _gamemap.GetNumCols() && j >= 0 && j < _gamemap.GetNumRows())//dont read outside the arrays. 
                    {
                        float drawX = (drawTileX * TILE_WIDTH) - tileModOffsetUp - tileDrawOffSetXBonus;//Draw Tile position - Screen position - the orientation to the center of the screen
                        float drawY = (drawTileY * TILE_HEIGHT) - tileModOffsetLeft - tileDrawOffSetYBonus;
                        int tileDrawn = 0;

                        if (fluidsim.m_grid[i, j] > -1 && fluidsim.fluid[fluidsim.m_grid[i, j]].Mass > 0)
                        {
                            float mass = fluidsim.fluid[fluidsim.m_grid[i, j]].Mass;
                            // Row 0 has no tile above, so its own mass is used.
                            if ((j - 1) >= 0 && j < _gamemap.GetNumRows())
                            {
                                if (fluidsim.m_grid[i, j - 1] > -1 && fluidsim.fluid[fluidsim.m_grid[i, j - 1]].Mass > 0)
                                {
                                    mass = 1;
                                }
                            }
                            tileDrawn = TILE_HEIGHT;
                            // Same clamp as in drawBlocky: 2 to 32 pixels, filled upward from the
                            // tile's bottom by the rotation of pi.
                            tileDrawn = Math.Min(Math.Max(2, (int)Math.Round(mass * TILE_HEIGHT)), TILE_HEIGHT);
                            spriteBatch.Draw(_watertexture, new Vector2(drawX + TILE_WIDTH, drawY + TILE_HEIGHT), new Rectangle(0, 0, TILE_WIDTH, tileDrawn), Color.Blue, 3.1415927f, Vector2.Zero, 1.0f, SpriteEffects.None, 0f);
                        }
                    }
                    drawTileX++;
                }
                drawTileX = -1;
                drawTileY++;
            }
        }
        /// <summary>
        /// Draws fluid cells as sprites scaled by mass. With lines set, cells above open ground are
        /// drawn as thin strips against the nearest wall found higher in the column, or not at all.
        /// </summary>
        public void draw(SpriteBatch spriteBatch, float rtPosX, float rtPosY, int rtWidth, int rtHeight, int screenWidth, int screenHeight, Map map, bool lines)
        {
            Vector2 mapCenter = new Vector2(rtPosX + rtWidth * 0.5f, rtPosY + rtHeight * 0.5f);

            _screenGameFieldPosition.X = (float)(mapCenter.X - screenWidth / 2f);
            _screenGameFieldPosition.Y = (float)(mapCenter.Y - screenHeight / 2f);

            //Calc map center tile
            int screenCenterX = (int)Math.Floor((mapCenter.X / TILE_WIDTH));
            int screenCenterY = (int)Math.Floor((mapCenter.Y / TILE_HEIGHT));

            //Calc the amount of tile to the left and right to the center tile
            int numOfTileLeft = (int)Math.Floor((double)((screenWidth / 2) / TILE_WIDTH));
            int numOfTileUp = (int)Math.Floor((double)((screenHeight / 2) / TILE_HEIGHT));

            //Calc the amount of tile relative to the screen (Partial tile included)
            int tileWidth = screenWidth / TILE_WIDTH;
            int tileHeight = screenHeight / TILE_HEIGHT;

            int tileDrawOffSetXBonus = 0;
            int tileDrawOffSetYBonus = 0;

            int screenModX = screenWidth % 32;
            int screenModY = screenHeight % 32;


            if (tileWidth % 2 == 0) //Even
            {
                numOfTileLeft--;
            }
            else //Not Even
            {
                tileDrawOffSetXBonus = TILE_WIDTH / 2;
            }

            if (tileHeight % 2 == 0) //Even
            {
                numOfTileUp--;
            }
            else //Not Even
            {
                tileDrawOffSetYBonus = TILE_HEIGHT / 2;
            }

            tileDrawOffSetXBonus -= screenModX / 2;
            tileDrawOffSetYBonus -= screenModY / 2;

            int startTileX = screenCenterX - numOfTileLeft - 2;//amount of tile needed based on the window
            int startTileY = screenCenterY - numOfTileUp - 2;//amount of tile needed based on the window
            int endTileX = screenCenterX + numOfTileLeft + 3;//amount of tile needed based on the window
            int endTileY = screenCenterY + numOfTileUp + 3;//amount of tile needed based on the window

            /*Allow us the bake the perfect scrolling offset. This will make sure that no tile will ever be offset the wrond way preventing jittering*/
            float tileModOffsetUp = (float)Math.Floor(mapCenter.X % TILE_WIDTH);
            float tileModOffsetLeft = (float)Math.Floor(mapCenter.Y % TILE_HEIGHT);

            if (tileModOffsetUp < 0)
            {
                tileModOffsetUp = TILE_WIDTH - Math.Abs(tileModOffsetUp);
            }
            if (tileModOffsetLeft < 0)
            {
                tileModOffsetLeft = TILE_HEIGHT - Math.Abs(tileModOffsetLeft);
            }
            /*END*/

            /*Normal drawing of the tile around the player*/


            int drawTileX = -1;
            int drawTileY = -1;
            for (int j = startTileY; j < endTileY; j++)
            {
                for (int i = startTileX; i < endTileX; i++)
                {
                    if (i >= 0 && i < _gamemap.GetNumCols() && j >= 0 && j < _gamemap.GetNumRows())//dont read outside the arrays. 
                    {
                        if (fluidsim.m_grid[i, j] > -1)
                        {
                            float mass = fluidsim.fluid[fluidsim.m_grid[i, j]].Mass;

                            float drawX = (drawTileX * TILE_WIDTH) - tileModOffsetUp - tileDrawOffSetXBonus;//Draw Tile position - Screen position - the orientation to the center of the screen
                            float drawY = (drawTileY * TILE_HEIGHT) - tileModOffsetLeft - tileDrawOffSetYBonus;

                            // Mass above 1 is drawn as one full tile.
                            if (mass > 1)
                            {
                                mass = 1;
                            }

                            bool isfree = false;

                            // A cell counts as free only when lines is set and the tile below is
                            // inside the map and walkable. The bottom row is never free.
                            if (lines && (j + 1) < map.GetNumRows() && map.IsTileWalkable(i, j + 1))
                            {
                                isfree = true;
                            }

                            if (!isfree)
                            {
                                if (mass < 0.05f)
                                {
                                    mass = 0.05f;
                                }
                                // The origin (32,32) pins the sprite's bottom-right corner to the
                                // tile's bottom-right, and the vertical scale shrinks it upward
                                // from there. Mass 0.5 draws 16 pixels, and anything under 0.05
                                // still draws 1.6 pixels.
                                spriteBatch.Draw(_watertexture, new Vector2(drawX + TILE_WIDTH, drawY + TILE_HEIGHT), new Rectangle(0, 0, TILE_WIDTH, TILE_HEIGHT), Color.White, 0, new Vector2(32, 32), new Vector2(1, mass), SpriteEffects.None, 0f);
                            }

                            else if ((j - 1) >= 0 && (j + 1) < map.GetNumRows() && fluidsim.m_grid[i, j - 1] > -1 && fluidsim.m_grid[i, j + 1] > -1)
                            {
                                float top = fluidsim.fluid[fluidsim.m_grid[i, j - 1]].Mass;
                                float bot = fluidsim.fluid[fluidsim.m_grid[i, j + 1]].Mass;

                                if (top > 0 && bot > 0)
                                {
                                    if ((i - 1) >= 0 && (i + 1) < map.GetNumCols())
                                    {
                                        if (mass < 0.02f)
                                        {
                                            mass = 0.02f;
                                        }
                                        int wall = 0;


                                        // Scans upward from this row, starting at this row, until
                                        // a solid tile is found beside the column. The loop stops
                                        // at the first wall, so at most one strip is drawn. If
                                        // none is found up to row 0, nothing is drawn.
                                        for (int check = j; check >= 0 && wall == 0; check--)
                                        {
                                            if ((i - 1) >= 0)
                                            {
                                                if (!map.IsTileWalkable(i - 1, check))
                                                {
                                                    wall = -1;
                                                }
                                            }
                                            // The right side is checked after the left, so when
                                            // both sides are solid in the same row, the right wall
                                            // wins.
                                            if ((i + 1) < map.GetNumCols())
                                            {
                                                if (!map.IsTileWalkable(i + 1, check))
                                                {

                                                    wall = 1;
                                                }
                                            }


                                            if (wall != 0)
                                            {
                                                if (wall == 1)
                                                {
                                                    // The origin at the sprite's bottom-right with a
                                                    // horizontal scale by mass gives a strip against the
                                                    // tile's right edge. Mass 0.25 gives 8 pixels.
                                                    spriteBatch.Draw(_watertexture, new Vector2(drawX + TILE_WIDTH, drawY + TILE_HEIGHT), new Rectangle(0, 0, TILE_WIDTH, TILE_HEIGHT), Color.White, 0, new Vector2(32, 32), new Vector2(mass, 1), SpriteEffects.None, 0f);
                                                }
                                                else if (wall == -1)
                                                {
                                                    // The position reduces to drawX, and the origin
                                                    // (0,32) anchors the sprite's bottom-left corner.
                                                    // The scaled strip therefore lies against the tile's
                                                    // left edge.
                                                    spriteBatch.Draw(_watertexture, new Vector2(drawX - 32 + TILE_WIDTH, drawY + TILE_HEIGHT), new Rectangle(0, 0, TILE_WIDTH, TILE_HEIGHT), Color.White, 0, new Vector2(0, 32), new Vector2(mass, 1), SpriteEffects.None, 0f);
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                    drawTileX++;
                }
                drawTileX = -1;
                drawTileY++;
            }
        }
    }
}
