/*
 * Draws map tiles through a SpriteBatch and saves world-event timers as XML bytes. For each tile
 * it can draw a base sprite chosen by its TileData flags, a damage overlay, fringe overlays where
 * it borders weaker tiles, and coverings such as grass on its exposed faces. Neighbor lookups pass
 * X through MathUtils.LoopInt against WORLD_GEN_WIDTH. Y is bounds-checked instead, and
 * SpaceGame.DummyTile stands in above the top row and below the bottom row. Base sprites, damage
 * overlays and coverings come from _compiledTileSheet; fringes come from _oreTileSheet.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.Types;
using SignsOfLife.Utils;
using SignsOfLife.Tiles;
using System.Xml;
using System.IO;
using SignsOfLife.XML;
using System.Globalization;

namespace SignsOfLife.Maps
{
    //this is also used for a map saved to a file
    partial class Map
    {
        #region Drawing

        /// <summary>
        /// Picks one drawing path from the TileData flags, tested in this order: stretching
        /// (vertical goes to DrawElevatorShaft, otherwise DrawStretch), blob, ladder, a slope with
        /// a nonzero MeshesWithTileID, and finally a single sprite. A tile flagged both Stretches
        /// and IsBlob takes the stretch path, because the first matching branch wins.
        /// </summary>
        private void DrawTile(ref SpriteBatch spriteBatch, int tileLocX, int tileLocY, float drawX, float drawY, Tile tile, TileData tileData, Color color, int layer, ref Tile[,] tiles)
        {

            if (tileData.Stretches)
            {
                if (tileData.StretchesVertical)
                {
                    tile.DrawElevatorShaft(ref spriteBatch, ref _compiledTileSheet, tile, this, tileLocX, tileLocY, drawX, drawY);
                }
                else
                {
                    tile.DrawStretch(ref spriteBatch, ref _compiledTileSheet, this, tileLocX, tileLocY, drawX, drawY, layer, ref tiles);
                }
            }
            else if (tileData.IsBlob)
            {
                tile.DrawBlob(ref spriteBatch, ref _compiledTileSheet, this, tileLocX, tileLocY, drawX, drawY, layer, ref tiles);
            }
            else if (tileData.IsLadder)
            {
                tile.DrawLadder(ref spriteBatch, ref _compiledTileSheet, this, tileLocX, tileLocY, drawX, drawY);
            }
            else if (tileData.IsSlope && tileData.MeshesWithTileID != 0)
            {
                tile.DrawMeshSlope(ref spriteBatch, ref _compiledTileSheet, this, tileLocX, tileLocY, drawX, drawY, layer, ref tiles);
            }
            else
            {
                // The origin starts at TileCenterOffset, and each axis is replaced by half the
                // sprite size when that centering flag is set. The division is on integers, so a
                // sprite 11 wide gets origin.X = 5.
                Vector2 origin = TileCenterOffset;
                //Centered is different from stretches, in that it's just a single sprite
                //whose origin is in the center instead of the corner, i.e. when flipped
                //it will flip around its single sprite. Like a torch for an example.
                if (tileData.CenterHorizontally)
                {
                    origin.X = tile.SpriteBounds.Width / 2;
                }
                if (tileData.CenterVertically)
                {
                    origin.Y = tile.SpriteBounds.Height / 2;
                }
                if (tile.Flipped)
                {
                    // Drawn at drawX + 16, drawY + 16 and rotated by _rotations indexed with
                    // RotByte, so the origin chosen above is the pivot for both rotation and flip.
                    // The 1.03f scale draws the sprite 3 percent larger than its source rectangle.
                    spriteBatch.Draw(_compiledTileSheet, new Vector2(drawX + 16, drawY + 16), tile.SpriteBounds, color, _rotations[tile.RotByte], origin,
                        1.03f, SpriteEffects.FlipHorizontally, 0);
                }
                else
                {
                    spriteBatch.Draw(_compiledTileSheet, new Vector2(drawX + 16, drawY + 16), tile.SpriteBounds, color, _rotations[tile.RotByte], origin,
                        1.03f, SpriteEffects.None, 0);
                }
            }
        }

        /// <summary>
        /// Maps the tile's Health to an overlay: 3 gives overlay 1, 2 gives overlay 2 and 1 gives
        /// overlay 3. A health of 4 or more draws nothing, and so does 0 or below, through the
        /// default branch.
        /// </summary>
        private void DrawTileDamage(ref SpriteBatch spriteBatch, int tileLocX, int tileLocY, float drawX, float drawY, Tile tile, Color color)
        {
            var damage = tile.Health;

            // Tiles flagged BREAKABLE always show the second overlay, whatever their Health.
            if (tile.TileFlag == TileFlag.BREAKABLE)
            {
                damage = 2;
            }

            if (damage < 4)
            {
                Rectangle overlayRect;

                switch (damage)
                {
                    case 3:
                        overlayRect = _damageOverlay1;
                        break;
                    case 2:
                        overlayRect = _damageOverlay2;
                        break;
                    case 1:
                        overlayRect = _damageOverlay3;
                        break;
                    default:
                        return;
                }
                // Drawn untinted, unrotated and at scale 1, using the same +16 position and
                // TileCenterOffset origin as an unrotated base tile so the two line up.
                spriteBatch.Draw(_compiledTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, Color.White, 0, TileCenterOffset,
                    1, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// For tiles with HasFringe, draws up to four overlays, one per side where the neighbor is
        /// air or a different tile with lower FringePriority that does not slope-match this tile.
        /// The overlay for a side depends on the two tiles running along that side: both matching
        /// gives a position-based center variation, only the lower or right one matching gives the
        /// single bounds, and any other case gives the edge bounds.
        /// </summary>
        private void DrawTileFringe(ref SpriteBatch spriteBatch, ref Tile[,] tiles, int tileLocX, int tileLocY, float drawX, float drawY, Tile tile, Color color)
        {
            if (tile.HasFringe)
            {
                var tileData = Config._tileConfigArray[tile.TileDataID];
                // loopingTileLocX is used for the up and down lookups and for picking the center
                // variation. The left and right columns are run through LoopInt separately.
                var loopingTileLocX = MathUtils.LoopInt(WORLD_GEN_WIDTH, tileLocX);

                var tileLeft = tiles[tileLocY, MathUtils.LoopInt(WORLD_GEN_WIDTH, tileLocX - 1)];
                var tileLeftData = Config._tileConfigArray[tileLeft.TileDataID];

                var tileRight = tiles[tileLocY, MathUtils.LoopInt(WORLD_GEN_WIDTH, tileLocX + 1)];
                var tileRightData = Config._tileConfigArray[tileRight.TileDataID];

                // Above the top row and below the bottom row, DummyTile is used so the array is
                // never indexed outside its rows.
                var tileUp = tileLocY == 0 ? SpaceGame.DummyTile : tiles[tileLocY - 1, loopingTileLocX];
                var tileDown = tileLocY == WORLD_GEN_HEIGHT - 1 ? SpaceGame.DummyTile : tiles[tileLocY + 1, loopingTileLocX];

                var tileUpData = Config._tileConfigArray[tileUp.TileDataID];
                var tileDownData = Config._tileConfigArray[tileDown.TileDataID];

                //-x Fringe
                //Condition 1: If the neighbor tile is air or a different tile with lower fringe priority:
                if ((tileLeft.IsAir() || (tileLeft.TileID != tile.TileID && tileData.FringePriority > tileLeftData.FringePriority && tileLeftData.SlopeMatchingTileID != tile.TileID)))
                    if (tileUp.TileID == tile.TileID && tileDown.TileID == tile.TileID)
                    {
                        // Left side: tiles above and below both match, so a center variation is
                        // drawn. It is rotated 90 degrees and flipped vertically to face left,
                        // about the overlay's own center.
                        Rectangle overlayRect = GetCenterVariationBounds(tileData, loopingTileLocX, tileLocY);
                        spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                            (float)GeomUtils.DegreeToRadian(90), new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.FlipVertically, 0);
                    }
                    else if (tileUp.TileID == tile.TileID)
                    {
                        // Only the tile above matches, so the edge bounds are drawn.
                        Rectangle overlayRect = Config._tileConfigArray[tile.TileDataID].EdgeFringeBounds;
                        spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                            (float)GeomUtils.DegreeToRadian(90), new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.FlipVertically, 0);
                    }
                    else if (tileDown.TileID != tile.TileID)
                    {
                        // Neither the tile above nor the one below matches, so the edge bounds are
                        // drawn here as well.
                        Rectangle overlayRect = Config._tileConfigArray[tile.TileDataID].EdgeFringeBounds;
                        spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                            (float)GeomUtils.DegreeToRadian(90), new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.FlipVertically, 0);
                    }
                    else
                    {
                        // Reached only when the tile below matches and the one above does not.
                        Rectangle overlayRect = Config._tileConfigArray[tile.TileDataID].SingleFringeBounds;
                        spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                            (float)GeomUtils.DegreeToRadian(90), new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.FlipVertically, 0);
                    }

                //+x Fringe
                //Condition 1: If the neighbor tile is air or a different tile with lower fringe priority:
                if ((tileRight.IsAir() || (tileRight.TileID != tile.TileID && tileData.FringePriority > tileRightData.FringePriority && tileRightData.SlopeMatchingTileID != tile.TileID)))
                    //Condition 2: If both tiles above and below are the same as "thisTile"
                    if (!tileUp.IsAir() && tileUp.TileID == tile.TileID && !tileDown.IsAir() && tileDown.TileID == tile.TileID)
                    {
                        // Right side: same choice as the left side, with extra air checks on up
                        // and down. It uses the same 90-degree rotation but flips horizontally
                        // instead of vertically, so the overlay faces the opposite way.
                        Rectangle overlayRect = GetCenterVariationBounds(tileData, loopingTileLocX, tileLocY);
                        spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                            (float)GeomUtils.DegreeToRadian(90), new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.FlipHorizontally, 0);
                    }
                    else if (!tileUp.IsAir() && tileUp.TileID == tile.TileID)
                    {
                        Rectangle overlayRect = Config._tileConfigArray[tile.TileDataID].EdgeFringeBounds;
                        spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                            (float)GeomUtils.DegreeToRadian(90), new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.FlipHorizontally, 0);
                    }
                    else if (tileDown.IsAir() || tileDown.TileID != tile.TileID)
                    {
                        Rectangle overlayRect = Config._tileConfigArray[tile.TileDataID].EdgeFringeBounds;
                        spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                            (float)GeomUtils.DegreeToRadian(90), new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.FlipHorizontally, 0);
                    }
                    else
                    {
                        Rectangle overlayRect = Config._tileConfigArray[tile.TileDataID].SingleFringeBounds;
                        spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                            (float)GeomUtils.DegreeToRadian(90), new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.FlipHorizontally, 0);
                    }

                // The top fringe is skipped entirely on row 0. The side fringes above still run
                // there and see DummyTile as the tile above.
                if (tileLocY > 0)
                {
                    //-y Fringe Covering
                    var tileUp2 = tiles[tileLocY - 1, loopingTileLocX];

                    // Because tileLocY > 0, tileUp2 is the same cell as tileUp. The priority test
                    // uses tileUpData, which was read from that cell. Left and right matches then
                    // pick center, edge or single, just as up and down do for the side fringes.
                    if (tileUp2.IsAir() || (tileUp2.TileID != tile.TileID && tileData.FringePriority > tileUpData.FringePriority && tileUpData.SlopeMatchingTileID != tile.TileID))
                        if (!tileLeft.IsAir() && tileLeft.TileID == tile.TileID && !tileRight.IsAir() && tileRight.TileID == tile.TileID)
                        {
                            // The top fringe is drawn unrotated and unflipped. The bottom fringe
                            // below uses the same rectangles flipped vertically.
                            Rectangle overlayRect = GetCenterVariationBounds(tileData, loopingTileLocX, tileLocY);
                            spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                                0, new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.None, 0);
                        }
                        else if (!tileLeft.IsAir() && tileLeft.TileID == tile.TileID)
                        {
                            Rectangle overlayRect = tileData.EdgeFringeBounds;
                            spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                                0, new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.None, 0);
                        }
                        else if (tileRight.IsAir() || tileRight.TileID != tile.TileID)
                        {
                            Rectangle overlayRect = tileData.EdgeFringeBounds;
                            spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                                0, new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.None, 0);
                        }
                        else
                        {
                            Rectangle overlayRect = tileData.SingleFringeBounds;
                            spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                                0, new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.None, 0);
                        }
                }

                //+y Fringe
                if (tileLocY < WORLD_GEN_HEIGHT - 1)
                {

                    // Guarded by the row check, so the bottom row never indexes tileLocY + 1. The
                    // cell is the same one tileDown already holds.
                    var tileDown2 = tiles[tileLocY + 1, loopingTileLocX];

                    // Unlike the other three sides, this slope-match test reads
                    // SlopeMatchingTileID from the neighbor tile itself rather than from its
                    // TileData.
                    if (tileDown2.IsAir() || (tileDown2.TileID != tile.TileID && tileData.FringePriority > tileDownData.FringePriority && tileDown2.SlopeMatchingTileID != tile.TileID))
                        if (!tileLeft.IsAir() && tileLeft.TileID == tile.TileID && !tileRight.IsAir() && tileRight.TileID == tile.TileID)
                        {
                            Rectangle overlayRect = GetCenterVariationBounds(tileData, loopingTileLocX, tileLocY);
                            spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                                0, new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.FlipVertically, 0);
                        }
                        else if (!tileLeft.IsAir() && tileLeft.TileID == tile.TileID)
                        {
                            Rectangle overlayRect = tileData.EdgeFringeBounds;
                            spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                                0, new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.FlipVertically, 0);
                        }
                        else if (tileRight.IsAir() || tileRight.TileID != tile.TileID)
                        {
                            Rectangle overlayRect = tileData.EdgeFringeBounds;
                            spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                                0, new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.FlipVertically, 0);
                        }
                        else
                        {
                            Rectangle overlayRect = tileData.SingleFringeBounds;
                            spriteBatch.Draw(_oreTileSheet, new Vector2(drawX + 16, drawY + 16), overlayRect, color,
                                0, new Vector2(overlayRect.Width * 0.5f, overlayRect.Height * 0.5f), 1, SpriteEffects.FlipVertically, 0);
                        }
                }
            }
        }





        /// <summary>
        /// Sends each covering type to a drawing routine along with its sprite set and variation
        /// count. Grass uses topsOnly so only an exposed top face is covered. The other overlay
        /// coverings wrap every exposed face, and DIRT_PLANTED draws one sprite. A tile whose
        /// covering is NULL, or any type not listed here, gets no covering.
        /// </summary>
        private void DrawTileCovering(ref SpriteBatch spriteBatch, ref Tile[,] tiles, int tileLocX, int tileLocY, float drawX, float drawY, Tile tile)
        {
            // X is wrapped only when it lies outside [0, WORLD_GEN_WIDTH). Columns already in
            // range pass through unchanged.
            int correctedX = tileLocX;

            if (tileLocX < 0)
            {
                correctedX = MathUtils.LoopInt(WORLD_GEN_WIDTH, tileLocX);
            }

            if (tileLocX >= WORLD_GEN_WIDTH)
            {
                correctedX = MathUtils.LoopInt(WORLD_GEN_WIDTH, tileLocX);
            }

            if (tile.CoveringType != CoveringType.NULL)
            {
                if (tile.CoveringType == CoveringType.GRASS)
                {
                    DrawAcidCovering(ref spriteBatch, ref tiles, correctedX, tileLocY, tile, drawX, drawY, 
                        Graphics._grassCenterSprite, Graphics._grassEdgeSprite, Graphics._grassSingleSprite, Graphics._grassSlopeSprite, CoveringType.GRASS.GetNumVariations(),
                        topsOnly: true);
                }
                else if (tile.CoveringType == CoveringType.ACID_NEUTRALIZER)
                {
                    DrawAcidCovering(ref spriteBatch, ref tiles, correctedX, tileLocY, tile, drawX, drawY,
                        Graphics._acidNeutralizerCenterSprite, Graphics._acidNeutralizerEdgeSprite, Graphics._acidNeutralizerSingleSprite, Graphics._acidNeutralizerSlopeSprite, CoveringType.ACID_NEUTRALIZER.GetNumVariations(), 
                        topsOnly: false);
                }
                else if (tile.CoveringType == CoveringType.ANT_TUNNEL_OVERLAY)
                {
                    DrawAcidCovering(ref spriteBatch, ref tiles, correctedX, tileLocY, tile, drawX, drawY,
                        Graphics._antTunnelCenterSprite, Graphics._antTunnelEdgeSprite, Graphics._antTunnelSingleSprite, Graphics._antTunnelSlopeSprite, CoveringType.ANT_TUNNEL_OVERLAY.GetNumVariations(), 
                        topsOnly: false);
                }
                else if (tile.CoveringType == CoveringType.LARVAL_OVERLAY)
                {
                    DrawAcidCovering(ref spriteBatch, ref tiles, correctedX, tileLocY, tile, drawX, drawY,
                        Graphics._larvalCenterSprite, Graphics._larvalEdgeSprite, Graphics._larvalSingleSprite, Graphics._larvalSlopeSprite, CoveringType.LARVAL_OVERLAY.GetNumVariations(), 
                        topsOnly: false);
                }
                else if (tile.CoveringType == CoveringType.DIRT_PLANTED)
                {
                    DrawSingleCovering(ref spriteBatch, ref tiles, correctedX, tileLocY, tile, drawX, drawY, 
                        Graphics._dirtPlantedSprite);
                }
            }
        }

        /// <summary>
        /// Draws the sprite untinted with its top-left at drawX, drawY minus its height, so its
        /// bottom edge sits on drawY. For example, a sprite 8 high spans drawY - 8 to drawY.
        /// </summary>
        private void DrawSingleCovering(ref SpriteBatch spriteBatch, ref Tile[,] tiles, int correctedX, int tileLocY, Tile tile, float drawX, float drawY, Rectangle spriteBounds)
        {
            spriteBatch.Draw(_compiledTileSheet, new Vector2(drawX, drawY - spriteBounds.Height), spriteBounds, Color.White);
        }

        /// <summary>
        /// Gathers the four direct neighbors and, through GetTileSafe, the four diagonal ones. A
        /// slope tile gets one slope overlay. Any other tile gets one covering piece for each face
        /// whose neighbor is air, limited to the top face when topsOnly is set.
        /// </summary>
        private void DrawAcidCovering(ref SpriteBatch spriteBatch, ref Tile[,] tiles, int correctedX, int tileLocY, Tile tile, float drawX, float drawY, Rectangle centerOverlay, Rectangle edgeOverlay, Rectangle singleOverlay, Rectangle slopeOverlay, int coveringVariations, bool topsOnly = false)
        {
            Tile tileLeft = tiles[tileLocY, MathUtils.LoopInt(WORLD_GEN_WIDTH, correctedX - 1)];
            Tile tileRight = tiles[tileLocY, MathUtils.LoopInt(WORLD_GEN_WIDTH, correctedX + 1)];
            // tileUp and tileDown stay DummyTile when the row above or below is outside the map.
            Tile tileUp = SpaceGame.DummyTile, tileDown = SpaceGame.DummyTile;
            Tile tileAbsUpLeft = GetTileSafe(correctedX - 1, tileLocY - 1);
            Tile tileAbsUpRight = GetTileSafe(correctedX + 1, tileLocY - 1);
            Tile tileAbsDownLeft = GetTileSafe(correctedX - 1, tileLocY + 1);
            Tile tileAbsDownRight = GetTileSafe(correctedX + 1, tileLocY + 1);
            if (tileLocY - 1 >= 0)
            {
                tileUp = tiles[tileLocY - 1, correctedX];
            }
            if (tileLocY + 1 < WORLD_GEN_HEIGHT)
            {
                tileDown = tiles[tileLocY + 1, correctedX];
            }

            Vector2 drawPosition = new Vector2(drawX + 16, drawY + 16);

            // The variation index comes from the covering type and the cell's coordinates. It
            // replaces the slope or center rectangle that was passed in.
            int coveringVariationIndex = GetCoveringVariationIndex(tile.CoveringType, correctedX, tileLocY);

            //Check if the tile is a slope and this isn't one of those pesky dummy tiles in outer space (which are air)
            if (!tile.IsAir() && tile.IsSlope)
            {

                SpriteEffects efx = SpriteEffects.None;

                if (tile.Flipped)
                {
                    efx = SpriteEffects.FlipHorizontally;
                }
                // The passed slopeOverlay is overwritten by the variation bounds. It is then
                // rotated with the tile's RotByte and mirrored when the tile is flipped, so the
                // covering follows the slope's orientation.
                slopeOverlay = tile.CoveringType.GetSlopeVariationBounds(coveringVariationIndex);
                spriteBatch.Draw(_compiledTileSheet, drawPosition, slopeOverlay, Color.White,
                        _rotations[tile.RotByte], new Vector2(slopeOverlay.Width / 2, slopeOverlay.Height / 2), Vector2.One, efx, 0);
            }
            else
            {
                // Only the center rectangle has variations. The edge and single rectangles are
                // used as passed.
                centerOverlay = tile.CoveringType.GetCenterVariationBounds(coveringVariationIndex);

                Vector2 centerOverlayCenter = new Vector2(centerOverlay.Width * .5f, centerOverlay.Height * .5f);
                Vector2 edgeOverlayCenter = new Vector2(edgeOverlay.Width * .5f, edgeOverlay.Height * .5f);
                Vector2 singleOverlayCenter = new Vector2(singleOverlay.Width * .5f, singleOverlay.Height * .5f);

                // Top face, drawn unrotated. Neighbor A is left, B is right, and the diagonals
                // checked for slopes are up-left and up-right.
                if (tileUp.IsAir())
                    DrawCovering(spriteBatch, tile, drawPosition, 0f, false, tileLeft, tileRight, tileAbsUpLeft, tileAbsUpRight, centerOverlay, edgeOverlay, 
                        singleOverlay, centerOverlayCenter, edgeOverlayCenter, singleOverlayCenter);

                if (!topsOnly)
                {
                    // Bottom face, rotated by pi. It is checked against left and right with the
                    // down diagonals, and flipEdges is set.
                    if (tileDown.IsAir())
                        DrawCovering(spriteBatch, tile, drawPosition, Math.PI, true, tileLeft, tileRight, tileAbsDownLeft, tileAbsDownRight, centerOverlay
                            , edgeOverlay, singleOverlay, centerOverlayCenter, edgeOverlayCenter, singleOverlayCenter);
                    // Left face, rotated by -pi/2 and checked against up and down with the left
                    // diagonals. flipEdges is set here too.
                    if (tileLeft.IsAir())
                        DrawCovering(spriteBatch, tile, drawPosition, -Math.PI / 2, true, tileUp, tileDown, tileAbsUpLeft, tileAbsDownLeft, centerOverlay
                            , edgeOverlay, singleOverlay, centerOverlayCenter, edgeOverlayCenter, singleOverlayCenter);
                    // Right face, rotated by pi/2 and checked against up and down with the right
                    // diagonals, without flipEdges.
                    if (tileRight.IsAir())
                        DrawCovering(spriteBatch, tile, drawPosition, Math.PI / 2, false, tileUp, tileDown, tileAbsUpRight, tileAbsDownRight, centerOverlay
                            , edgeOverlay, singleOverlay, centerOverlayCenter, edgeOverlayCenter, singleOverlayCenter);
                }
            }
        }


        /// <summary>
        /// A side of a face counts as continued when its neighbor (A or B) has the same
        /// CoveringType, or when the matching diagonal (C or D) is a slope with that covering. Both
        /// sides continued gives center, one side gives edge and neither gives single. For example,
        /// on a grass top face where only the left neighbor has grass, the edge is drawn unflipped.
        /// If only the right neighbor has grass, the edge is mirrored.
        /// </summary>
        private void DrawCovering(SpriteBatch spriteBatch, Tile curTile, Vector2 drawPosition, double rotation, bool flipEdges, Tile neighborTileA, Tile neighborTileB, 
            Tile neighborTileC, Tile neighborTileD, Rectangle centerOverlay, Rectangle edgeOverlay, Rectangle singleOverlay, Vector2 centerOverlayCenter, Vector2 edgeOverlayCenter,
            Vector2 singleOverlayCenter
            )
        {
            if (neighborTileA.CoveringType == curTile.CoveringType || (neighborTileC.IsSlope && neighborTileC.CoveringType == curTile.CoveringType))
            {
                if (neighborTileB.CoveringType == curTile.CoveringType || (neighborTileD.IsSlope && neighborTileD.CoveringType == curTile.CoveringType))
                {
                    spriteBatch.Draw(_compiledTileSheet, drawPosition, centerOverlay, Color.White,
                            (float)rotation, centerOverlayCenter, Vector2.One, SpriteEffects.None, 0);

                }
                else
                {
                    // flipEdges is set on the bottom and left faces. Their rotation carries the
                    // sprite's local left side to the screen side of neighbor B. The flip keeps
                    // the edge's open end facing the same neighbor as it does on the top and right
                    // faces.
                    SpriteEffects edgeEfx = SpriteEffects.None;

                    if (flipEdges)
                    {
                        edgeEfx = SpriteEffects.FlipHorizontally;
                    }

                    spriteBatch.Draw(_compiledTileSheet, drawPosition, edgeOverlay, Color.White,
                        (float)rotation, edgeOverlayCenter, Vector2.One, edgeEfx, 0);
                }
            }
            else
            {
                if (neighborTileB.CoveringType == curTile.CoveringType || (neighborTileD.IsSlope && neighborTileD.CoveringType == curTile.CoveringType))
                {
                    SpriteEffects edgeEfx = SpriteEffects.None;

                    // This is the mirror case of the branch above: only B continues, so the flip
                    // test is inverted.
                    if (!flipEdges)
                    {
                        edgeEfx = SpriteEffects.FlipHorizontally;
                    }
                    spriteBatch.Draw(_compiledTileSheet, drawPosition, edgeOverlay, Color.White,
                        (float)rotation, edgeOverlayCenter, Vector2.One, edgeEfx, 0);
                }
                else
                {
                    spriteBatch.Draw(_compiledTileSheet, drawPosition, singleOverlay, Color.White,
                        (float)rotation, singleOverlayCenter, Vector2.One, SpriteEffects.None, 0);

                }

            }
        }




        #endregion

        #region World events

        public void InitializeWorldEvents()
        {
            // Sets the first alien pod check delay to a random value between 1000 and 3000 from
            // MathUtils.random.
            _timeTillNextAlienPodCheck = MathUtils.random.Next(1000, 3000);
        }

        /// <summary>
        /// Serializes two world events into an XML byte array. AlienPodDrop stores its refractory
        /// time. PrayingXenoidSpawn stores the remaining delay and whether a spawn is allowed,
        /// which bool.ToString writes as "True" or "False".
        /// </summary>
        public byte[] GetWorldEventState()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Fragment conformance lets the declaration below be written as raw text. A writer
                // in that mode does not accept WriteStartDocument.
                XmlWriterSettings settings = new XmlWriterSettings()
                {
                    ConformanceLevel = ConformanceLevel.Fragment
                };

                // The writer is disposed before stream.ToArray, which flushes its buffered output
                // into the stream. Reading the stream earlier could return incomplete XML.
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteRaw("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

                    // The root element is literally named "xml", and both WorldEvent elements are
                    // its children.
                    writer.WriteStartElement("xml");

                    writer.WriteStartElement("WorldEvent");
                    writer.WriteStartAttribute("Name");
                    writer.WriteString("AlienPodDrop");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("RefractoryTime");
                    writer.WriteString(_alienDropRefractoryTimeMS.ToString());
                    writer.WriteEndAttribute();
                    writer.WriteEndElement();

                    writer.WriteStartElement("WorldEvent");
                    writer.WriteStartAttribute("Name");
                    writer.WriteString("PrayingXenoidSpawn");
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("PrayXenoidTimeDelayRemainingMS");
                    writer.WriteString(_prayXenoidTimeDelayRemainingMS.ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("CanSpawnPrayingXenoid");
                    writer.WriteString(CanSpawnPrayingXenoid.ToString());
                    writer.WriteEndAttribute();
                    writer.WriteEndElement();

                    // Closes the "xml" root element opened first.
                    writer.WriteEndElement();
                }

                // ToArray returns the whole buffer regardless of the stream's position.
                return stream.ToArray();
            }
        }


        #endregion
    }
}
