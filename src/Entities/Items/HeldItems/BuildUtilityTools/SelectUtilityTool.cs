/*
 * Builds a rectangle of tiles from a mouse drag made by the local player. A press pins the drag's
 * anchor tile, each update stretches the selection from the anchor to the tile under the cursor,
 * and release ends the drag but keeps the selection. SetSelection is the one place that writes
 * both corners, so they always come out ordered. DrawEffect outlines whatever selection is stored
 * until a right click clears it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.BuildUtilityTools
{
    /// <summary>
    /// Drag with the primary attack to select a rectangle of tiles; the schematic and
    /// replace commands act on the selection (start is always its top-left tile).
    /// </summary>
    class SelectUtilityTool : BuildUtilityTool
    {
        /// <summary>
        /// Inclusive tile coordinates, not pixels. They are both null or both set, and SetSelection
        /// keeps start at the smaller X and Y so readers can loop from start to end.
        /// </summary>
        public IntPoint? _startSelection;
        public IntPoint? _endSelection;
        /// <summary>
        /// The tile where the current drag began. Null between drags, so updates after release
        /// leave the selection alone.
        /// </summary>
        IntPoint? _dragStart;

        public SelectUtilityTool() : base(0, 0, ContentHandler.GetItemTextureBounds("build_utility_select"))
        {
            Name = "Selection Tool";
            Description = "Drag to select an area of blocks.";
            Category = "Gadget";
            BuildUtilityToolType = BuildUtilityToolType.SELECT_UTILITY_TOOL;
            NewInventoryItemType = InventoryItemType.SELECT_UTILITY_TOOL;
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStart(playerEntity);
            if (playerEntity != SpaceGame._playerEntity)
            {
                return;
            }
            // The cursor's world position is turned into a tile. Selecting that one tile right
            // away shows a single-cell box before the mouse moves.
            _dragStart = Map.GetTileLocAtPoint(GetMouseGlobalPosition(playerEntity._map));
            SetSelection(_dragStart.Value, _dragStart.Value);
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);
            if (playerEntity != SpaceGame._playerEntity || !_dragStart.HasValue)
            {
                return;
            }
            SetSelection(_dragStart.Value, Map.GetTileLocAtPoint(GetMouseGlobalPosition(playerEntity._map)));
        }

        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStop(playerEntity);
            // Clearing only the anchor stops further stretching; the finished selection stays for
            // the commands to use.
            _dragStart = null;
        }

        /// <summary>
        /// A right click clears the selection.
        /// </summary>
        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);
            // With both corners null, DrawEffect returns early and nothing is outlined.
            _startSelection = null;
            _endSelection = null;
        }

        void SetSelection(IntPoint a, IntPoint b)
        {
            // Sorting each axis lets a drag run in any direction: a drag from tile (5,2) to (3,7)
            // stores start (3,2) and end (5,7).
            _startSelection = new IntPoint(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y));
            _endSelection = new IntPoint(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }

        public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawEffect(spriteBatch, playerEntity);
            if (!_startSelection.HasValue || !_endSelection.HasValue)
            {
                return;
            }
            float left = _startSelection.X() * 32;
            float top = _startSelection.Y() * 32;
            // Adding one before scaling by the 32-pixel tile size puts the right and bottom edges
            // past the end tile. For example, tiles 3 to 5 give left 96 and right 192, which
            // covers all three tiles.
            float right = (_endSelection.X() + 1) * 32;
            float bottom = (_endSelection.Y() + 1) * 32;
            // The camera transformation is passed to Begin, so the world-pixel corners above land
            // in the right place on screen.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, SpaceGame.GetCamera().get_transformation());
            Graphics.DrawLaser(spriteBatch, new Vector2(left, top), new Vector2(right, top), Color.Cyan);
            Graphics.DrawLaser(spriteBatch, new Vector2(right, top), new Vector2(right, bottom), Color.Cyan);
            Graphics.DrawLaser(spriteBatch, new Vector2(right, bottom), new Vector2(left, bottom), Color.Cyan);
            Graphics.DrawLaser(spriteBatch, new Vector2(left, bottom), new Vector2(left, top), Color.Cyan);
            spriteBatch.End();
        }
    }
}
