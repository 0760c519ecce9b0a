/*
 * Runs digging tools on tiles the tests place themselves: the wrist laser through its attack
 * update with the mouse on a target, TileHandler damage on a tile with a gold-ore overlay, and a
 * hoe swung by setting the player's left-mouse flag. Positions move between tile and pixel
 * coordinates by a factor of 32. Tiles are set with SetTileByID, or by changing a Tile value and
 * writing it back with SetTile.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems.Gadgets;
using SignsOfLife.Entities.Items.HeldItems.Tools;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.Utils;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>The wrist laser, mined ore and the hoe, as a player uses them.</summary>
    [Collection("Game")]
    public class DiggingTests
    {
        private readonly GameFixture _g;
        public DiggingTests(GameFixture g) { _g = g; }

        [Fact]
        public void WristLaserDigsTheBlockThePointerIsJustInside()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Map map = SpaceGame._map;
                p.GiveMegIfNeeded(InventoryItemType.WRIST_LASER);
                // A block in the open air above the player, the pointer one pixel past its near face.
                IntPoint at = Map.GetTileLocAtPoint(p.CurGlobalCenter);
                // Three columns right and four rows up from the player's tile.
                IntPoint tile = new IntPoint(at.X + 3, at.Y - 4);
                // tile.X*32 is the block's left edge, so +1 sits one pixel inside its near face,
                // and +16 is mid-height.
                Vector2 target = new Vector2(tile.X * 32 + 1, tile.Y * 32 + 16);
                // The mouse is set again on each frame until the game reports exactly this world
                // pixel, because the camera's screen mapping can change between frames.
                _g.RunFramesUntil(() =>
                {
                    Vector2 screen = SpaceGame.GetCamera().WorldToScreen(target);
                    Mouse.SetPosition((int)screen.X, (int)screen.Y);
                    return GameInput.GetGlobalMousePosition() == target;
                });
                map.SetTileByID(tile.X, tile.Y, 2, false);
                // Up to four updates of 200 ms each, stopping as soon as the block becomes air.
                for (int i = 0; i < 4 && !map.GetTileUnsafe(tile.X, tile.Y).IsAir(); i++)
                {
                    // The laser origin is set 7 px left of the target before each update.
                    p._laserGlobalCenter = target - new Vector2(7, 0);
                    p._wristLaser.PrimaryAttackUpdate(new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromMilliseconds(200)), p);
                }
                // The attack is stopped so the laser does not carry on into later tests.
                p._wristLaser.PrimaryAttackStop(p);
                Assert.True(map.GetTileUnsafe(tile.X, tile.Y).IsAir());
            });
        }

        [Fact]
        public void MinedGoldDepositDropsGoldOre()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Map map = SpaceGame._map;
                IntPoint at = Map.GetTileLocAtPoint(p.CurGlobalCenter);
                // Three columns left and four rows up, on the other side from the laser test.
                IntPoint tile = new IntPoint(at.X - 3, at.Y - 4);
                map.SetTileByID(tile.X, tile.Y, 2, false);
                Tile gold = map.GetTileUnsafe(tile.X, tile.Y);
                gold.OverlayType = OverlayType.GOLD_ORE;
                // The overlay only takes effect once the changed Tile is written back into the
                // map.
                map.SetTile(tile.X, tile.Y, gold, true);
                // Items already near the chunk are recorded, so only new drops are considered.
                var before = map.GetChunkAtTile(tile.X, tile.Y).NearbyItems.ToList();
                for (int i = 0; i < 5 && !map.GetTileUnsafe(tile.X, tile.Y).IsAir(); i++)
                    TileHandler.DamageTile(p, map, 100, tile.X, tile.Y);
                InventoryItem ore = null;
                int frames = 0;
                // A new nearby item whose type ID equals the overlay's drop ID counts as the ore;
                // the wait gives up after about 10 frames.
                _g.RunFramesUntil(() => (ore = map.GetChunkAtTile(tile.X, tile.Y).NearbyItems.Except(before)
                    .FirstOrDefault(i => (int)i.NewInventoryItemType == OverlayType.GOLD_ORE.GetDropID())) != null || ++frames > 10);
                Assert.NotNull(ore);
                Assert.Equal("Gold Ore", ore.Name);
            });
        }

        [Fact]
        public void HoeSwungAtGrassTillsTheDirtUnderIt()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Map map = SpaceGame._map;
                // Sixty columns right of the map's middle column.
                int x = map.GetNumCols() / 2 + 60, y = map.GetHighestBlock(x);
                // Seven columns from x−3 to x+3 are set to ID 2, with four rows above each set to
                // ID 0.
                for (int dx = -3; dx <= 3; dx++)
                {
                    map.SetTileByID(x + dx, y, 2, false);
                    for (int dy = 1; dy < 5; dy++)
                        map.SetTileByID(x + dx, y - dy, 0, false);
                }
                Tile grass = map.GetTileUnsafe(x + 1, y);
                grass.CoveringType = CoveringType.GRASS;
                map.SetTile(x + 1, y, grass, true);
                Vector2 pos = p.Pos;
                // Centred over column x, 2 px above the top of the ground row.
                p.X = x * 32 + 16 - p.Width / 2;
                p.Y = y * 32 - p.Height - 2;
                var hoe = (Hoe)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.TOOL_HOE);
                p.GetInventory().AddItemAutoStackRandom(hoe);
                // The finally block removes the hoe, empties the hand and restores the position
                // even when an assert fails.
                try
                {
                    p.EquipHeldItem(hoe, false);
                    _g.RunFramesUntil(() => p._heldItem == hoe);
                    // The aim point is over column x+1, 8 px below the top of its grass tile.
                    Vector2 aim = SpaceGame.GetCamera().WorldToScreen(new Vector2((x + 1) * 32 + 16, y * 32 + 8));
                    Mouse.SetPosition((int)aim.X, (int)aim.Y);
                    // The button is held only until the swing starts, then released, and the test
                    // waits for the swing to finish.
                    p.LeftMouseDown = true;
                    _g.RunFramesUntil(() => hoe.Attacking);
                    p.LeftMouseDown = false;
                    _g.RunFramesUntil(() => !hoe.Attacking);
                    // A covering of NULL means the grass was removed from the tile.
                    Assert.True(map.GetTileUnsafe(x + 1, y).CoveringType == CoveringType.NULL);
                }
                finally
                {
                    p.GetInventory().RemoveItem(hoe);
                    p.ResetHeldItem();
                    p.Pos = pos;
                }
            });
        }
    }
}
