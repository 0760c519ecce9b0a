/*
 * Exercises the refining windows of a smelting furnace and of campfires in the running world. Put
 * drops items into a window at fixed local coordinates. LightAndWait invokes the private
 * RefineButtonPressed handler by reflection and runs frames until the result item appears or a cap
 * passes. The campfire tests also cook with the window removed from the HUD, push time through
 * HandlePassedTime past one coal's worth, and save and reload. Every test removes the furnace or
 * campfire it placed, and each campfire removal is preceded by GiveMegIfNeeded(WRIST_LASER).
 */
using System;
using System.Linq;
using System.Reflection;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>Smelting and cooking stations lit with a firestarter: the furnace and the campfire.</summary>
    [Collection("Game")]
    public class StationTests
    {
        private readonly GameFixture _g;
        public StationTests(GameFixture g) { _g = g; }

        /// <summary>
        /// Re-read on every access, so it always names the player SpaceGame holds at that moment,
        /// including after a reload.
        /// </summary>
        private static PlayerEntity P => SpaceGame._playerEntity;

        /// <summary>One item dropped into the window at a slot's corner (local position).</summary>
        private static void Put(GUMP_Refining gump, InventoryItemType type, int x, int y)
        {
            // The local position is set before AddItem; the coordinates decide which slot of the
            // window the item lands in.
            InventoryItem item = InventoryItemHandler.GetNewItemByItemType(type);
            item.LocalX = x;
            item.LocalY = y;
            gump.AddItem(item);
        }

        /// <summary>Presses the window's light button and runs frames until the result slot holds the expected item.</summary>
        private InventoryItem LightAndWait(GUMP_Refining gump, InventoryItemType result)
        {
            // The handler is private, so it is reached by reflection with a null sender and
            // EventArgs.Empty; GetMethod returns null if no such method exists, and Invoke then
            // throws.
            typeof(GUMP_Refining).GetMethod("RefineButtonPressed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gump, new object[] { null, EventArgs.Empty });
            int n = 0;
            // Caps the wait at 900 evaluations; a missing result is caught by the caller's
            // NotNull, not here.
            _g.RunFramesUntil(() => ++n > 900 || gump.Contents.Any(i => i.NewInventoryItemType == result));
            // The window is taken off the HUD before returning, whether or not the result
            // appeared.
            SpaceGame._hud.RemoveTempUIElement(gump);
            // Null when the cap ran out before the result item showed up.
            return gump.Contents.FirstOrDefault(i => i.NewInventoryItemType == result);
        }

        [Fact]
        public void CopperOreSmeltsToAnIngotInAFurnaceLitWithAFirestarter()
        {
            _g.InWorld(() =>
            {
                var furnace = (SmeltingFurnace)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.SMELTING_FURNACE);
                // Placed 48 px to the player's right, on the player's row.
                furnace.X = P.X + 48;
                furnace.Y = P.Y;
                SpaceGame._map.ManagedAddItem(furnace);
                P.IsMenuOpen = true;
                furnace.Use(P);
                // The cast throws if the furnace opens any window other than a
                // GUMP_SmeltingFurnace.
                var gump = (GUMP_SmeltingFurnace)furnace.GetContainerUI();
                // Material, fuel and firestarter slots.
                Put(gump, InventoryItemType.COPPER_ORE, 92, 51);
                // Fuel slot, then firestarter slot, in the same window.
                Put(gump, InventoryItemType.COAL, 278, 149);
                Put(gump, InventoryItemType.FIRESTARTER, 278, 223);
                Assert.NotNull(LightAndWait(gump, InventoryItemType.COPPER_INGOT));
                // The ore must be used up, not merely copied into an ingot.
                Assert.DoesNotContain(gump.Contents, i => i.NewInventoryItemType == InventoryItemType.COPPER_ORE);
                SpaceGame._map.RemoveItemFromWorld(furnace);
            });
        }

        [Fact]
        public void TruffleCooksAtACampfireLitWithAFirestarter()
        {
            _g.InWorld(() =>
            {
                // Tile under the player's centre; the campfire goes two tiles right on the same
                // row.
                IntPoint tile = Map.GetTileLocAtPoint(P.CurGlobalCenter.X, P.CurGlobalCenter.Y);
                var campfire = new SP_Campfire();
                SpaceGame._map.AddStaticPrefab(campfire, new IntPoint(tile.X + 2, tile.Y));
                // Right-clicking opens the window, which is then read from _campfireGump.
                campfire.RightClicked(campfire.X, campfire.Y);
                GUMP_Campfire gump = campfire._campfireGump;
                // Campfire slot coordinates differ from the furnace's: material, firestarter, then
                // fuel.
                Put(gump, InventoryItemType.FUNGI_TRUFFLE, 82, 25);
                Put(gump, InventoryItemType.FIRESTARTER, 225, 51);
                Put(gump, InventoryItemType.COAL, 226, 117);
                Assert.NotNull(LightAndWait(gump, InventoryItemType.COOKED_TRUFFLE));
                // Lighting also switches the campfire's state string to "lit".
                Assert.Equal("lit", campfire.State);
                P.GiveMegIfNeeded(InventoryItemType.WRIST_LASER);
                SpaceGame._map.RemoveStaticPrefab(campfire);
            });
        }

        /// <summary>
        /// Adds a new campfire at the given tile and returns it for the test to fill and later
        /// remove.
        /// </summary>
        private static SP_Campfire PlaceCampfire(IntPoint tile)
        {
            var campfire = new SP_Campfire();
            SpaceGame._map.AddStaticPrefab(campfire, tile);
            return campfire;
        }

        [Fact]
        public void ACampfireKeepsCookingWithItsWindowClosed()
        {
            _g.InWorld(() =>
            {
                IntPoint tile = Map.GetTileLocAtPoint(P.CurGlobalCenter.X, P.CurGlobalCenter.Y);
                SP_Campfire campfire = PlaceCampfire(new IntPoint(tile.X + 2, tile.Y));
                campfire.RightClicked(campfire.X, campfire.Y);
                GUMP_Campfire gump = campfire._campfireGump;
                Put(gump, InventoryItemType.FUNGI_GREY_MUSHROOM, 82, 25);
                Put(gump, InventoryItemType.FIRESTARTER, 225, 51);
                Put(gump, InventoryItemType.COAL, 226, 117);
                // Called directly instead of through LightAndWait, so the window can be removed
                // immediately after lighting.
                typeof(GUMP_Refining).GetMethod("RefineButtonPressed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gump, new object[] { null, EventArgs.Empty });
                // Closed at once: only the chunk's passing time can cook it (5 s).
                SpaceGame._hud.RemoveTempUIElement(gump);
                // A wall-clock deadline of 12 s, more than twice the 5 s cook, ends the wait even
                // if nothing cooks.
                DateTime end = DateTime.Now.AddSeconds(12);
                _g.RunFramesUntil(() => DateTime.Now > end || gump.Contents.Any(i => i.NewInventoryItemType == InventoryItemType.COOKED_GREY_MUSHROOM));
                // Checked after the loop, so hitting the deadline fails here.
                Assert.Contains(gump.Contents, i => i.NewInventoryItemType == InventoryItemType.COOKED_GREY_MUSHROOM);
                P.GiveMegIfNeeded(InventoryItemType.WRIST_LASER);
                SpaceGame._map.RemoveStaticPrefab(campfire);
            });
        }

        [Fact]
        public void ACampfireCatchingUpStopsCookingWhenItsOnlyCoalBurnsOut()
        {
            _g.InWorld(() =>
            {
                IntPoint tile = Map.GetTileLocAtPoint(P.CurGlobalCenter.X, P.CurGlobalCenter.Y);
                SP_Campfire campfire = PlaceCampfire(new IntPoint(tile.X + 2, tile.Y));
                campfire.RightClicked(campfire.X, campfire.Y);
                GUMP_Campfire gump = campfire._campfireGump;
                InventoryItem mushrooms = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.FUNGI_GREY_MUSHROOM);
                // A stack of ten raw mushrooms, placed in the material slot by hand because Put
                // only creates single items.
                mushrooms.Amount = 10;
                mushrooms.LocalX = 82;
                mushrooms.LocalY = 25;
                gump.AddItem(mushrooms);
                Put(gump, InventoryItemType.FIRESTARTER, 225, 51);
                Put(gump, InventoryItemType.COAL, 226, 117);
                typeof(GUMP_Refining).GetMethod("RefineButtonPressed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gump, new object[] { null, EventArgs.Empty });
                SpaceGame._hud.RemoveTempUIElement(gump);
                // One coal lit, none left in the fuel slot; ten 5 s cooks need far more than it holds.
                gump.HandlePassedTime(TimeSpan.FromSeconds(200));
                // Result is captured first and asserted only after cleanup, so the campfire is
                // removed even when the check fails.
                bool rawLeft = gump.Contents.Any(i => i.NewInventoryItemType == InventoryItemType.FUNGI_GREY_MUSHROOM);
                P.GiveMegIfNeeded(InventoryItemType.WRIST_LASER);
                SpaceGame._map.RemoveStaticPrefab(campfire);
                Assert.True(rawLeft);
            });
        }

        [Fact]
        public void ACampfiresItemsAndLitStateLoadBackAfterASave()
        {
            _g.InWorld(() =>
            {
                IntPoint tile = Map.GetTileLocAtPoint(P.CurGlobalCenter.X, P.CurGlobalCenter.Y);
                // The tile is kept so that the campfire can be found again after the reload.
                tile = new IntPoint(tile.X + 2, tile.Y);
                SP_Campfire campfire = PlaceCampfire(tile);
                // The window is filled without being opened by a right-click.
                Put(campfire._campfireGump, InventoryItemType.FUNGI_TRUFFLE, 82, 25);
                Put(campfire._campfireGump, InventoryItemType.COAL, 226, 117);
                campfire.SetState("lit", false);
                // TryForceSave reports whether the save succeeded.
                Assert.True(SaveHandler.TryForceSave());
                // Reloading replaces the map, so the old campfire reference is stale and the new
                // one is looked up by tile and prefab type.
                _g.LoadFromMenu("testworld");
                var back = (SP_Campfire)SpaceGame._map.GetStaticPrefabAtTile(tile, StaticPrefabType.CAMPFIRE);
                P.GiveMegIfNeeded(InventoryItemType.WRIST_LASER);
                // Removed before the asserts, so a failed check still leaves the world without the
                // campfire.
                SpaceGame._map.RemoveStaticPrefab(back);
                Assert.Equal("lit", back.State);
                // Order matters: truffle then coal, the order in which they were put in.
                Assert.Equal(new[] { InventoryItemType.FUNGI_TRUFFLE, InventoryItemType.COAL }, back._campfireGump.Contents.Select(i => i.NewInventoryItemType));
                // The truffle must also come back at the slot position it was saved at.
                Assert.Contains(back._campfireGump.Contents, i => i.NewInventoryItemType == InventoryItemType.FUNGI_TRUFFLE && i.LocalX == 82 && i.LocalY == 25);
            });
        }
    }
}
