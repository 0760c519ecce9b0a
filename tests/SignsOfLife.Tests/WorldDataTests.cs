/*
 * Runs world-level scenarios in a live game: digging with auto pickup, throwing and growing a
 * seed, serializing damaged flora, the all-prefabs command, the codex window, an elevator ride,
 * the Hephaestus intro cutscene and pasting a saved schematic. Tests that edit terrain go through
 * OnOpenGround. It finds a level surface column clear of occupied tiles and nearby flora, stands
 * the player on it, and afterwards restores the player's position, the mouse and the backpack.
 * AutoPickUpFor runs frames with auto pickup on and a grab tool given. Tile coordinates become
 * pixels by multiplying by 32.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Cutscenes;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Consumables;
using SignsOfLife.Entities.Items.Furniture;
using SignsOfLife.Entities.Items.HeldItems.Consumables;
using SignsOfLife.Flora;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Tiles;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;
using SignsOfLife.Types;
using SignsOfLife.UI;
using SignsOfLife.UI.Gumps;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>Digging drops, farming, schematics, codex and prefabs in a new world.</summary>
    [Collection("Game")]
    public class WorldDataTests
    {
        private readonly GameFixture _g;
        public WorldDataTests(GameFixture g) { _g = g; }

        [Fact]
        public void DugDirtAndOreReachTheBackpack()
        {
            // Each terrain test passes its own column offset (40, 90, 140, 190), so they dig in
            // separate places.
            OnOpenGround(40, (player, map, x, y) =>
            {
                Container inventory = player.GetInventory();
                // Counts are taken first so the asserts compare differences; the dirt count is of
                // block items with id 2, the id the tile is set to below.
                int dirt = inventory.CountMatchingItemType(InventoryItemType.BLOCK_ITEM, 2);
                int ore = inventory.CountMatchingItemType(InventoryItemType.COPPER_ORE);
                map.SetTileByID(x, y, 2, false);
                // The overlay is set on the fetched tile and written back through SetTile.
                Tile tile = map.GetTileUnsafe(x, y);
                tile.OverlayType = OverlayType.COPPER_ORE;
                map.SetTile(x, y, tile, true);
                // Up to five hits of 100 damage, stopping as soon as the tile is air.
                for (int i = 0; i < 5 && !map.GetTileUnsafe(x, y).IsAir(); i++)
                    TileHandler.DamageTile(player, map, 100, x, y);
                Assert.True(map.GetTileUnsafe(x, y).IsAir());
                // Waits up to 300 frames for the ore count to rise; both counts are asserted
                // afterwards.
                AutoPickUpFor(300, () => inventory.CountMatchingItemType(InventoryItemType.COPPER_ORE) > ore);
                // Exactly one block item and one ore must arrive, not more.
                Assert.Equal(dirt + 1, inventory.CountMatchingItemType(InventoryItemType.BLOCK_ITEM, 2));
                Assert.Equal(ore + 1, inventory.CountMatchingItemType(InventoryItemType.COPPER_ORE));
            });
        }

        [Fact]
        public void ThrownSeedTakesRootGrowsAndIsHarvested()
        {
            OnOpenGround(90, (player, map, x, y) =>
            {
                // Clears a strip 29 columns wide (x-4 to x+24): row y is set to id 2 and the eight
                // rows above it to 0, giving the seed open ground to land on.
                for (int dx = -4; dx <= 24; dx++)
                {
                    map.SetTileByID(x + dx, y, 2, false);
                    for (int dy = 1; dy < 9; dy++)
                        map.SetTileByID(x + dx, y - dy, 0, false);
                }
                int lettuce = player.GetInventory().CountMatchingItemType(InventoryItemType.FOOD_LETTUCE);
                Assert.True(CommandHandler.HandleCommand("/item 555 2"));
                // The command is expected to have put a SEED_LETTUCE in the inventory; the cast
                // throws if the item found is not a Seed.
                Seed seed = (Seed)player.GetInventory().FindMatchingItem(InventoryItemType.SEED_LETTUCE);
                int frames = 0;
                _g.RunFramesUntil(() => ++frames > 2);
                KeyBindingsHandler.PerformAction(BindableAction.SCROLL_SLOT_7, ActionState.PRESSED, player, new GameTime(), SpaceGame._hud, null, 0, 0);
                // The counter continues from the previous wait, so this cap is about 200
                // evaluations in total.
                _g.RunFramesUntil(() => player.HeldItem == seed || ++frames > 200);
                Assert.Same(seed, player.HeldItem);
                // Aims 96 px right of and 160 px above the player's centre; rows above have
                // smaller y, as the clearing loop shows.
                Vector2 aim = SpaceGame.GetCamera().WorldToScreen(player.CurGlobalCenter + new Vector2(96, -160));
                Mouse.SetPosition((int)aim.X, (int)aim.Y);
                // One frame so the new mouse position is read before the throw.
                _g.RunFramesUntil(() => true);
                // Start, one update with 300 ms elapsed, then stop: a throw held for 300 ms.
                seed.PrimaryAttackStart(player);
                seed.PrimaryAttackUpdate(new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromMilliseconds(300)), player);
                seed.PrimaryAttackStop(player);
                Seed planted = null;
                frames = 0;
                // A seed counts as rooted once _planted is 1.
                _g.RunFramesUntil(() => (planted = player.CurChunk.NearbyItems.OfType<Seed>().FirstOrDefault(s => s._planted == 1)) != null || ++frames > 300);
                Assert.NotNull(planted);
                // With 1 ms of growing left, the next updates finish the growth.
                planted._growTimeRemainingMS = 1;
                ConsumableLettuce crop = null;
                frames = 0;
                _g.RunFramesUntil(() => (crop = player.CurChunk.NearbyItems.OfType<ConsumableLettuce>().FirstOrDefault()) != null || ++frames > 600);
                Assert.NotNull(crop);
                Assert.Equal(GrowthState.FRUITED_PLANTED, crop.GrowthState);
                Assert.True(CommandHandler.HandleCommand("/growthstate 2"));
                // Only X is moved, putting the player's centre over the crop for pickup.
                player.X = crop.CurGlobalCenter.X - player.Width / 2;
                AutoPickUpFor(300, () => player.GetInventory().CountMatchingItemType(InventoryItemType.FOOD_LETTUCE) > lettuce);
                Assert.Equal(lettuce + 1, player.GetInventory().CountMatchingItemType(InventoryItemType.FOOD_LETTUCE));
            });
        }

        [Fact]
        public void FloraHitForHalfAPointSavesAndLoadsBack()
        {
            _g.InWorld(() =>
            {
                PlayerEntity player = SpaceGame._playerEntity;
                Map map = SpaceGame._map;
                // Picks the first chunk holding a plant with MaxHealth above 1 that is not drawn
                // as a stump, then that plant.
                Chunk chunk = map._chunks.Cast<Chunk>().First(c => c._spriterPlants.Exists(p => p.MaxHealth > 1 && !p._drawingStump));
                SpriterPlant plant = chunk._spriterPlants.First(p => p.MaxHealth > 1 && !p._drawingStump);
                player.ResetHeldItem();
                HeldItem bandage = (HeldItem)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.BANDAGE_CLOTH);
                player.GetInventory().AddItemAutoStackRandom(bandage);
                player.EquipHeldItem(bandage, true);
                _g.RunFramesUntil(() => player.HeldItem == bandage);
                // A fractional hit, so the saved health is not a whole number.
                plant.Damage(bandage, 0.5f);
                // SerializeFlora's bytes are decoded as UTF-8, the first character dropped, and
                // the rest parsed; the root "xml" element holds the Flora elements.
                XElement root = XDocument.Parse(Encoding.UTF8.GetString(chunk.SerializeFlora()).Substring(1)).Element("xml");
                // Every Flora element is deserialized, so an element that fails to load throws,
                // and the count must match the chunk's plants.
                Assert.Equal(chunk._spriterPlants.Count, root.Elements("Flora").Select(e => SpriterPlant.DeserializeFlora(map, e)).Count());
                plant.SetHealth(plant.MaxHealth);
                player.ResetHeldItem();
                player.GetInventory().RemoveItem(bandage);
            });
        }

        [Fact]
        public void TestAllPrefabsCommandCreatesEveryType()
        {
            _g.InWorld(() =>
            {
                // Snapshot of prefabs before the command; Distinct below keeps each prefab once
                // even if more than one chunk lists it.
                var before = SpaceGame._map._chunks.Cast<Chunk>().SelectMany(c => c.StaticPrefabs).ToList();
                Assert.True(CommandHandler.HandleCommand("/testallprefabs"));
                var placed = SpaceGame._map._chunks.Cast<Chunk>().SelectMany(c => c.StaticPrefabs).Except(before).Distinct().ToList();
                SpaceGame._playerEntity.GiveMegIfNeeded(InventoryItemType.WRIST_LASER);
                // Removed before the asserts, so a failed check still leaves the world clear.
                foreach (StaticPrefab prefab in placed)
                    SpaceGame._map.RemoveStaticPrefab(prefab);
                Assert.Contains(placed, p => p.StaticPrefabType == StaticPrefabType.HEPH_SIGNAGE);
                Assert.Contains(placed, p => p.StaticPrefabType == StaticPrefabType.XENOSTONE_FUEL_STALK_0);
            });
        }

        [Fact]
        public void CodexListsCreaturesByCategoryAndAClickedEntryShowsItsText()
        {
            _g.InWorld(() =>
            {
                Bestiary codex = SpaceGame._hud._bestiary;
                Assert.True(CommandHandler.HandleCommand("/fillcodex"));
                // Opens the codex through its HUD button only if it is hidden, since the helper's
                // effect on an open codex is not relied on.
                if (codex.Hidden)
                    NewHUD.TouchedHUDButtonHelper("Bestiary", true);
                TextBox list = codex._listTextBox;
                Assert.Contains(list.ChatLines, l => l.IsCategory && l.ChatString == "Fauna");
                // The displayed creature is private, so it is read by reflection.
                FieldInfo shown = typeof(Bestiary).GetField("_displayingCreature", BindingFlags.NonPublic | BindingFlags.Instance);
                // Clicks down the list every 4 px from y 92 to 388 (75 points at most), stopping
                // at the first click that shows a creature.
                for (int y = 92; y < 390 && shown.GetValue(codex) == null; y += 4)
                {
                    UIElement ui = SpaceGame._hud.getUIElementAtPoint((int)codex.X + 120, (int)codex.Y + y);
                    // Each hit test must land on the codex itself, so nothing covers the list.
                    Assert.Same(codex, ui);
                    // The element receives local coordinates, while the hit test above used screen
                    // ones.
                    ui.MousePressed(120, y);
                    ui.MouseUp(120, y);
                }
                var entity = (LivingEntity)shown.GetValue(codex);
                Assert.NotNull(entity);
                // Only the prefix of the description is checked.
                Assert.StartsWith("Codex entry: ", entity.GetAGISAnalyzeDescription());
            });
        }

        [Fact]
        public void ElevatorPlacedInAShaftLocksInAndCarriesThePlayerUp()
        {
            OnOpenGround(140, (player, map, x, y) =>
            {
                // Moves the shaft 8 columns right of the player.
                x += 8;
                // Builds 14 rows above the ground, 13 columns wide: the centre column gets id 1301
                // at rows 1 and 10 and 1300 elsewhere; every other cell is set to 0.
                for (int dy = 1; dy <= 14; dy++)
                    for (int dx = -6; dx <= 6; dx++)
                        map.SetTileByID(x + dx, y - dy, dx == 0 ? (dy == 1 || dy == 10 ? 1301 : 1300) : 0, false);
                var car = (Elevator)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.FREIGHT_ELEVATOR);
                // x * 32 + 16 is the centre column's pixel centre, e.g. x = 100 gives 3216; the
                // car's bottom sits on the top edge of row y - 1.
                car.X = x * 32 + 16 - car.Width / 2;
                car.Y = (y - 1) * 32 - car.Height;
                map.ManagedAddItem(car);
                int frames = 0;
                // The car must lock into the shaft within 60 frames.
                _g.RunFramesUntil(() => car._lockedIn || ++frames > 60);
                Assert.True(car._lockedIn);
                player.X = car.CurGlobalCenter.X - player.Width / 2;
                // Stands the player 2 px above the car's top, centred on it.
                player.Y = car.Y - player.Height - 2;
                // The counter continues from the lock-in wait, so this runs until it passes 90.
                _g.RunFramesUntil(() => ++frames > 90);
                float carY = car.Y;
                // A static flag, so it is reset in finally even when the ride fails.
                Map.OverridePowerOn = true;
                try
                {
                    _g.RunFramesUntil(() => ++frames > 92);
                    car.MoveUp();
                    // Waits up to 600 for the car to climb more than five tiles (160 px).
                    _g.RunFramesUntil(() => car.Y < carY - 5 * 32 || ++frames > 600);
                }
                finally { Map.OverridePowerOn = false; }
                Assert.True(car.Y < carY - 5 * 32);
                // The player's feet must stay within 8 px of the car's top, showing the player
                // rode along.
                Assert.InRange(player.Y + player.Height, car.Y - 8, car.Y + 8);
            });
        }

        [Fact]
        public void HephaestusIntroFindsTheBasesBedDispenserAndTerminalWhichGreets()
        {
            _g.InWorld(() =>
            {
                PlayerEntity player = SpaceGame._playerEntity;
                Vector2 pos = player.Pos;
                Map world = SpaceGame._map;
                Map heph = SpaceGame.CreateNewMap("heph", MapSize.SMALL, MapGenType.HEPHAESTUS, 1, "sandbox", false);
                // The intro is given the player and the new map directly.
                var intro = new CS_HephaestusIntro(player, heph);
                try
                {
                    // Start must mount the player and leave a material dispenser in the "dispense"
                    // state.
                    intro.Start();
                    Assert.True(player.IsMounted);
                    Assert.Contains(heph._chunks.Cast<Chunk>().SelectMany(c => c.StaticPrefabs), p => p is SP_MaterialDispenser && p.State == "dispense");
                    // Six updates of 500 ms each, 3 s of cutscene time, for the terminal to greet.
                    for (int i = 0; i < 6; i++)
                        intro.Update(new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromMilliseconds(500)));
                    Assert.True(player.GetFlagValue("AGISPANELSAIDHELLO"));
                }
                finally
                {
                    // Restores the world map, the player's stance, position and intro flags.
                    SpaceGame._map = world;
                    player.Stand();
                    player.Pos = pos;
                    player.DoingIntroFlags = false;
                    player.SetFlagValue("DOINGINTROMAP", false);
                    // Removes each mob of the temporary map from the static ID registry; ToList
                    // copies them before the loop runs.
                    foreach (LivingEntity mob in heph._chunks.Cast<Chunk>().SelectMany(c => c.Mobs).ToList())
                        LivingEntity._livingEntityByID.Remove(mob.LivingEntityID);
                }
            });
        }

        [Fact]
        public void LoadedSchematicPastesAtThePointerAndKeepsTheGroundUnderKeepCells()
        {
            OnOpenGround(190, (player, map, x, y) =>
            {
                // The target cell is 4 columns right and 3 rows above the surface row; it and its
                // right neighbour are set to id 3.
                x += 4;
                y -= 3;
                map.SetTileByID(x, y, 3, false);
                map.SetTileByID(x + 1, y, 3, false);
                // Written into the schematics folder as keep.tileprefab, which "/ls keep" loads
                // below.
                File.WriteAllText(Path.Combine(IOHandler.FullSchematicsPath, "keep.tileprefab"),
                    "<Schematic TileWidth=\"1\" TileHeight=\"0\"><Row>999|0|False@999|0|False,13|0|False@0|0|False</Row></Schematic>");
                int frames = 0;
                Vector2 target = new Vector2(x * 32 + 16, y * 32 + 16), screen = Vector2.Zero;
                // the camera still follows the moved player: point once it stands still
                _g.RunFramesUntil(() =>
                {
                    Vector2 last = screen;
                    screen = SpaceGame.GetCamera().WorldToScreen(target);
                    return ++frames > 2 && screen == last;
                });
                Mouse.SetPosition((int)screen.X, (int)screen.Y);
                frames = 0;
                // A few more frames so the new mouse position is read before pasting.
                _g.RunFramesUntil(() => ++frames > 4);
                Assert.True(CommandHandler.HandleCommand("/ls keep"));
                // After pasting, the target cell keeps id 3 while the cell to its right becomes
                // 13.
                Assert.Equal(3, map.GetTileID(x, y));
                Assert.Equal(13, map.GetTileID(x + 1, y));
            });
        }

        /// <summary>
        /// Runs body in the world with the player on the surface near a column of its own to each
        /// test, where no structure stands; the player, its backpack and the pointer are put back
        /// afterwards.
        /// </summary>
        private void OnOpenGround(int column, System.Action<PlayerEntity, Map, int, int> body)
        {
            _g.InWorld(() =>
            {
                PlayerEntity player = SpaceGame._playerEntity;
                Map map = SpaceGame._map;
                Vector2 pos = player.Pos;
                MouseState pointer = Mouse.GetState();
                var held = player.GetInventory().AllItemsRecursive();
                // Starts at the middle column plus the test's offset.
                int x = map.GetNumCols() / 2 + column;
                // Level with both neighbours: a step beside the column lifts the player onto it.
                while (map.IsTileOccupied(x, map.GetHighestBlock(x)) || FloraNear(map, x * 32)
                    || map.GetHighestBlock(x - 1) != map.GetHighestBlock(x) || map.GetHighestBlock(x + 1) != map.GetHighestBlock(x)) x += 3;
                int y = map.GetHighestBlock(x);
                player.X = x * 32 + 16 - player.Width / 2;
                // Player's feet sit 2 px above the top of the surface row, centred on the column.
                player.Y = y * 32 - player.Height - 2;
                // The finally restores the player and inventory even when the body fails.
                try { body(player, map, x, y); }
                finally
                {
                    player.Pos = pos;
                    Mouse.SetPosition(pointer.X, pointer.Y);
                    // Removes every item not present before the body ran; ToList copies them first
                    // because removal changes the inventory.
                    foreach (InventoryItem item in player.GetInventory().AllItemsRecursive().Except(held).ToList())
                        item.getContainer().RemoveItem(item);
                    player.ResetHeldItem();
                    NewHUD.CalculateSlots();
                }
            });
        }

        private static bool FloraNear(Map map, float px)
        {
            // Chunk at the given pixel x, at that column's surface height.
            Chunk chunk = map.GetChunkAtPoint(new Vector2(px, map.GetHighestBlock((int)(px / 32)) * 32));
            // Trees, bushes or items within 900 px on either side count as flora near.
            return chunk.NewTrees.Any(t => System.Math.Abs(t._trunkBase.Center.X - px) < 900)
                || chunk.NearbyBushes.Any(b => System.Math.Abs(b.BaseCenter.X - px) < 900)
                || chunk.NearbyItems.Any(i => System.Math.Abs(i.CurGlobalCenter.X - px) < 900);
        }

        private void AutoPickUpFor(int maxFrames, System.Func<bool> done)
        {
            // Saves the current setting so it can be restored after the wait.
            int autoPickup = Settings.AutoPickup, frames = 0;
            Settings.AutoPickup = 1;
            // Gives the grab tool that pickup uses, if the player lacks it.
            SpaceGame._playerEntity.GiveMegIfNeeded(InventoryItemType.WRIST_LASER_GRAB);
            // Stops on success or after maxFrames; the caller's asserts decide which.
            _g.RunFramesUntil(() => done() || ++frames > maxFrames);
            Settings.AutoPickup = autoPickup;
        }
    }
}
