/*
 * Integration tests that drive the running game through a shared GameFixture and then check its
 * static state: SpaceGame's map, player, state and HUD, plus what SaveHandler writes and reads
 * back. Each test hands its body to the fixture through Run, InWorld or EnterNewWorld. The save
 * and reload tests rely on a world named "testworld" in universe "sandbox" and a player named
 * "Tester", as their assertions show. Some tests reach private members by reflection. Code that
 * might never finish runs on a worker task with a 20-second wait, so a hang becomes a failed
 * assertion.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.States;
using SignsOfLife.Tiles;
using SignsOfLife.UI;
using SignsOfLife.UI.Gumps;
using SignsOfLife.XML;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel, which matters because every test here
    /// reads and replaces the same static SpaceGame fields.
    /// </summary>
    [Collection("Game")]
    public class WorldTests
    {
        /// <summary>
        /// Fixture injected by xUnit and shared by every test in the "Game" collection.
        /// </summary>
        private readonly GameFixture _g;
        public WorldTests(GameFixture g) { _g = g; }

        [Fact]
        public void LaunchLoadsContentAndReachesTheStartMenu()
        {
            Assert.True(_g.ReachedStartMenu);
            Assert.True(SpaceGame.Initialized);
            // Item definitions are looked up by their string ID, which shows the item data was
            // parsed at launch.
            Assert.Contains(Config._dataInventoryItemByID.Values, i => i.ItemTypeIDString == "sol.apple_seed");
            Assert.NotNull(Hud._recipeByNameDict);
        }

        [Fact]
        public void NewWorldHasGeneratedGroundAndIsListedForLoading()
        {
            _g.InWorld(() =>
            {
                Map map = SpaceGame._map;
                // The middle column is sampled: its top row must be air and some lower row solid,
                // which shows terrain was generated.
                int x = map.GetNumCols() / 2;
                Assert.True(map.GetTileUnsafe(x, 0).IsAir());
                Assert.Contains(Enumerable.Range(0, map.GetNumRows()), y => !map.GetTileUnsafe(x, y).IsAir());
                Assert.Contains(IOHandler.GetExistingMapsData(), m => m._mapName == "testworld" && m._universeName == "sandbox");
            });
        }

        [Fact]
        public void ALitRectangleInTheLowerRightOfTheWorldLightsItsOwnCells()
        {
            _g.InWorld(() =>
            {
                Map map = SpaceGame._map;
                // Three quarters of each dimension, e.g. a 400x200 map gives tile (300,150);
                // lighting cells are that tile index times Map._lightingSubdivisions.
                int tileX = map.GetNumCols() * 3 / 4, tileY = map.GetNumRows() * 3 / 4;
                int cellX = tileX * Map._lightingSubdivisions, cellY = tileY * Map._lightingSubdivisions;
                // Darkening the cell first means a reading of 255 can only come from
                // LightRectangle.
                map.SetLightLevel(cellX, cellY, 0);
                // The rectangle is in pixels, 32 per tile; intensity 1f is expected to give the
                // full level of 255.
                map.LightRectangle(new Rectangle(tileX * 32, tileY * 32, 32, 32), 1f);
                Assert.Equal(255, map.GetLightLevel(cellX, cellY));
            });
        }

        [Fact]
        public void NewWorldPlaysFrames()
        {
            _g.EnterNewWorld();
            int frames = 0;
            float time = 0;
            // The predicate runs once per frame and first returns true when the counter reaches
            // 31, so about 31 frames play after TimeMS is captured.
            _g.Run(() => { time = SpaceGame._map.TimeMS; _g.RunFramesUntil(() => ++frames > 30); });
            Assert.IsType<GameState>(SpaceGame.GetState());
            Assert.True(SpaceGame._map.TimeMS > time);
        }

        [Fact]
        public void SavedWorldLoadsBackFromTheLoadGameMenu()
        {
            _g.InWorld(() =>
            {
                Map map = SpaceGame._map;
                int x = map.GetNumCols() / 2, y = 3;
                // Picks an ID other than the current one (2 becomes 3, anything else becomes 2),
                // so the reload can only match if the save recorded the change.
                int id = map.GetTileID(x, y) == 2 ? 3 : 2;
                map.SetTileByID(x, y, id, false);
                Assert.True(SaveHandler.TryForceSave());
                _g.LoadFromMenu("testworld");
                Map loaded = SpaceGame._map;
                Assert.NotSame(map, loaded);
                Assert.Equal(id, loaded.GetTileID(x, y));
                // Samples every 17th row (0, 17, 34, ...) of the column to check that the rest of
                // the terrain also came back unchanged.
                for (int r = 0; r < map.GetNumRows(); r += 17)
                    Assert.Equal(map.GetTileID(x, r), loaded.GetTileID(x, r));
            });
        }

        [Fact]
        public void SavedPlayerLoadsBackWithInventory()
        {
            _g.InWorld(() =>
            {
                PlayerEntity player = SpaceGame._playerEntity;
                var type = GameFixture.Item("sol.peach_seed").NewInventoryItemType;
                // The expected count is the existing count plus 6, so seeds the player already had
                // do not affect the check.
                int count = player.GetInventory().CountMatchingItemType(type) + 6;
                player.GetInventory().AddItemAutoStackRandom(GameFixture.Item("sol.peach_seed", 6));
                Assert.Equal(count, player.GetInventory().CountMatchingItemType(type));
                // A stack is kept so its grid position (LocalX, LocalY) can be compared after the
                // reload.
                var stack = player.GetInventory().Contents.First(i => i.NewInventoryItemType == type);
                Assert.True(SaveHandler.TryForceSave());
                // Reads the player from saved data instead of taking the live object.
                PlayerEntity loaded = SaveHandler.RetrievePlayerEntity(player.PlayerId);
                Assert.Equal("Tester", loaded.Name);
                Assert.Equal("testworld", loaded.LastMapName);
                Assert.Equal(count, loaded.GetInventory().CountMatchingItemType(type));
                var back = loaded.GetInventory().Contents.First(i => i.NewInventoryItemType == type);
                Assert.Equal((stack.LocalX, stack.LocalY), (back.LocalX, back.LocalY));
            });
        }

        [Fact]
        public void LoadGamePutsTheCharacterSavedOnTheWorldWhereTheyWere()
        {
            _g.InWorld(() =>
            {
                PlayerEntity tester = SpaceGame._playerEntity;
                // Moving 320 pixels right makes the saved position differ from the spawn point.
                SpaceGame._map.Teleport(tester, tester.Pos + new Vector2(320, 0));
                Assert.True(SaveHandler.TryForceSave());
                float savedX = tester.X;
                // A later new game: another character on a Hephaestus world of its own.
                var other = new PlayerEntity(0, 0, 37, 112) { PlayerId = ++Settings.LastPlayerID, PlayerUUID = Guid.NewGuid(), Name = "Other" };
                other.SetSkinColor(SkinColor.FAIR);
                other.SetHairColor(HairColor.BROWN);
                other.SetFaceVariation("1");
                other.SetHairVariation("hair_male_short");
                other._hasDoneIntro = true;
                // Set only on the second character; the final assertion checks it does not carry
                // over to the reloaded first character.
                other.SetFlagValue("HASAIACTIVATOR", true);
                var loading = new MapLoadingState(true);
                SpaceGame.SetState(loading);
                SpaceGame._playerEntity = other;
                loading.CreateNewMap("testheph", MapSize.SMALL, MapGenType.HEPHAESTUS, 1, true);
                // Frames run until the new map reaches GameState, or until an exception is
                // recorded so the wait cannot run forever.
                _g.RunFramesUntil(() => SpaceGame.GetState() is GameState || SpaceGame.DEBUG_EXCEPTION != null);
                Assert.Equal(MapGenType.HEPHAESTUS, SpaceGame._map.MapGenType);
                _g.LoadFromMenu("testworld");
                PlayerEntity loaded = SpaceGame._playerEntity;
                Assert.Equal(tester.PlayerId, loaded.PlayerId);
                // Compared to one decimal place, so small rounding in the saved position still
                // passes.
                Assert.Equal(savedX, loaded.X, 1);
                Assert.False(loaded.GetFlagValue("HASAIACTIVATOR"));
            });
        }

        [Fact]
        public void DatapadWithoutTextOpensEmptyAndLoadsBackAfterASave()
        {
            _g.InWorld(() =>
            {
                PlayerEntity player = SpaceGame._playerEntity;
                // The console command grants item 147, which should be a Datapad; the last one in
                // the inventory is taken to be the one just added.
                CommandHandler.HandleCommand("/ITEM 147");
                Datapad datapad = player.GetInventory().Contents.OfType<Datapad>().Last();
                // Right-clicked in the backpack: its (empty) window opens.
                datapad.Use(player);
                UIElement window = SpaceGame._hud._tempUIElements.OfType<GumpDatapad>().Single();
                Assert.True(SaveHandler.TryForceSave());
                PlayerEntity loaded = SaveHandler.RetrievePlayerEntity(player.PlayerId);
                // A text ID of -1 marks a datapad with no text, and it must survive the save.
                Assert.Contains(loaded.GetInventory().Contents, i => i is Datapad d && d.GetTextID() == -1);
                // Removing the item and closing the window keeps them out of the shared world for
                // later tests.
                player.GetInventory().RemoveItem(datapad);
                SpaceGame._hud.RemoveTempUIElement(window);
            });
        }

        [Fact]
        public void DatapadTextWithAnUnknownBracketWordFinishesCleaning()
        {
            _g.InWorld(() =>
            {
                var window = new GumpDatapad(0, 0);
                // _rawText is private, so reflection sets it; the text mixes an upper-case bracket
                // word, a lower-case one and a bracket left unclosed.
                typeof(GumpDatapad).GetField("_rawText", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(window, "Ask the [CAPTAIN] about the [broken] hatch [and");
                // Run aside so a cleaning that never ends fails here instead of stopping the game.
                bool finished = System.Threading.Tasks.Task.Run(() => window.CleanText()).Wait(TimeSpan.FromSeconds(20));
                Assert.True(finished);
            });
        }

        [Fact]
        public void APrefabWithNoFreeSpotIsLeftUnplaced()
        {
            _g.Run(() =>
            {
                var details = new TerrainGeneratorShared.WorldGenDetails();
                // The occupied area covers the whole 100x100 region the placement search is given,
                // so a 10x10 prefab has nowhere to go.
                details.OccupiedBounds.Add(new Rectangle(0, 0, 100, 100));
                var prefab = new TerrainGeneratorShared.Prefabs.PrefabPlacementData { EndPercentX = 1, EndPercentY = 1, TilePrefabData = new TerrainGeneratorShared.Prefabs.TilePrefabData { TileWidth = 10, TileHeight = 10 } };
                MethodInfo place = typeof(TerrainGeneratorShared.TerrainGenerator).GetMethod("DeterminePrefabPlacement", BindingFlags.NonPublic | BindingFlags.Instance);
                // Run aside so a search that never ends fails here instead of stopping the game.
                bool finished = System.Threading.Tasks.Task.Run(() => place.Invoke(new TerrainGeneratorShared.TerrainGenerator(), new object[] { prefab, details, 100, 100 })).Wait(TimeSpan.FromSeconds(20));
                Assert.True(finished);
                // A finished search that found no spot must leave the prefab marked as not placed.
                Assert.False(prefab.DeterminedPlacement);
            });
        }

        [Fact]
        public void ARestingCollisionParticleStaysWhereItIs()
        {
            _g.InWorld(() =>
            {
                // A smoke particle without gravity at rest in the air above the player.
                Vector2 at = SpaceGame._playerEntity.CurGlobalCenter - new Vector2(0, 160);
                // The particle starts with zero velocity 160 pixels above the player's center,
                // away from the ground.
                var particle = new SignsOfLife.Particles.CollisionParticle(null, at, Vector2.Zero, "smoke_test", 5000);
                particle.AffectedByGravity = false;
                // A single update of 16 ms with gravity off must not move a resting particle.
                particle.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)), SpaceGame._map);
                Assert.Equal(at, particle.Position);
            });
        }

        [Fact]
        public void SaveIsRefusedForAWorldNeverInserted()
        {
            _g.InWorld(() =>
            {
                Map saved = SpaceGame._map;
                // A fresh Map was never inserted into save storage, so the save must be refused;
                // finally restores the real map for later tests.
                SpaceGame._map = new Map();
                try { Assert.False(SaveHandler.TryForceSave()); }
                finally { SpaceGame._map = saved; }
            });
        }

        [Fact]
        public void AFlippedAngleConduitJoinsTheSidesItIsDrawnToward()
        {
            _g.InWorld(() =>
            {
                // This build's tile data has no conduit; a bare angle piece (ID 1201) is enough.
                if (Config.GetTileConfigData(1201) == null)
                    Config.AddTileConfig(new TileData(1201, 0, new[] { new Rectangle(0, 0, 32, 32) }, false, false));
                // The capacitor prefab and XenoidWiringUtils are both checked on the same tile so
                // their direction results are shown to agree.
                var capacitor = new SP_XenoidCarrierSphereCapacitor();
                Tile angle = TileHandler.GetNewTileByID(1201);
                angle.Flipped = true;
                // Up and right, drawn mirrored, is up and left; turned a quarter more, right and up.
                Assert.Equal(new[] { TileNeighbor.Top, TileNeighbor.Left }, capacitor.GetConnectedTileDirections(angle));
                // RotByte 1 is the quarter turn; the expected arrays are compared in order, so the
                // order of directions matters as well.
                angle.RotByte = 1;
                Assert.Equal(new[] { TileNeighbor.Right, TileNeighbor.Top }, capacitor.GetConnectedTileDirections(angle));
                Assert.Equal(new[] { TileNeighbor.Right, TileNeighbor.Top }, SignsOfLife.Utils.XenoidWiringUtils.GetConnectedTileDirections(angle));
            });
        }
    }
}
