/*
 * Tests of player movement, falls, death and respawn, saving, the HUD and status effects, each
 * inside InWorld with the same act-then-run-frames pattern. Several build a small layout of tiles
 * beside the start and teleport the player into it; tile coordinates times 32 give the pixel
 * positions the assertions use. Tests that change a setting or the screen size put it back in a
 * finally block, so a failed assertion does not leak into the rest of the collection.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Player;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Entities.Vehicles;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>Falls, death and respawn, crouching and the world start.</summary>
    [Collection("Game")]
    public class PlayerTests
    {
        private readonly GameFixture _g;
        public PlayerTests(GameFixture g) { _g = g; }

        [Fact]
        public void EdgePeekMovesTheViewItsFullDistance()
        {
            _g.InWorld(() =>
            {
                // The old setting is kept so the finally block can restore it, along with the
                // camera offset this test moves.
                int edgePeek = Settings.EdgePeek;
                Settings.EdgePeek = 1;
                try
                {
                    // The mouse held at the screen's left edge for ten seconds of frames.
                    GameInput._currentMouseState = new MouseState(0, SpaceGame.SCREEN_HEIGHT / 2, 0,
                        ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
                    var frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
                    // 600 updates of 16 ms are 9.6 s of game time; the offset must settle at a
                    // quarter of the screen width to the left, for example -320 when SCREEN_WIDTH
                    // is 1280.
                    for (int i = 0; i < 600; i++)
                        CameraHandler.UpdateCamera(frame);
                    Assert.Equal(-(SpaceGame.SCREEN_WIDTH / 4), CameraHandler._curMouseCameraOffset.X);
                }
                finally
                {
                    Settings.EdgePeek = edgePeek;
                    CameraHandler._curMouseCameraOffset = Vector2.Zero;
                }
            });
        }

        [Fact]
        public void LongFallHurtsAndDeathRespawnsAtAPrimedXenolith()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                p.Health = p.MaxHealth;
                int n = 0;
                CommandHandler.HandleCommand("/tp up 80");
                // The frame count guard keeps the first frames after the teleport, before the fall
                // has begun, from ending the wait.
                _g.RunFramesUntil(() => ++n > 10 && p.IsOnGround());
                Assert.True(p.Health < p.MaxHealth);

                IntPoint tile = Map.GetTileLocAtPoint(p.CurGlobalCenter.X, p.CurGlobalCenter.Y);
                var xenolith = new SP_Xenolith();
                // The xenolith goes two tiles right of and two above the tile under the player's
                // centre.
                SpaceGame._map.AddStaticPrefab(xenolith, new IntPoint(tile.X + 2, tile.Y - 2));
                // n keeps counting from the fall, so this runs until 200 frames in total.
                _g.RunFramesUntil(() => ++n > 200);
                CommandHandler.HandleCommand("/xenolithprime");
                _g.RunFramesUntil(() => xenolith.State == "active");
                // Moved 40 away before dying, so ending up within 200 px of the xenolith shows the
                // respawn placed the player there.
                CommandHandler.HandleCommand("/tp right 40");
                p.DummyHasAlienDevice = true;
                p.Health = 0;
                // Death starts on a later frame; the second wait covers the whole dying phase
                // until the respawn.
                _g.RunFramesUntil(() => p.Dying);
                _g.RunFramesUntil(() => !p.Dying);
                Assert.True(p.Health > 0);
                Assert.True(GeomUtils.distance(p.CurGlobalCenter, xenolith.GlobalCenter) < 200);
            });
        }

        [Fact]
        public void CrouchWalkingIsSlowerThanWalking()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                CreatureTests.OnFlatGround();
                _g.RunFramesUntil(() => p.IsOnGround() && !p._rolling);
                int presses = 0;
                // Sets the crouch state, presses right, runs at least 20 frames until the player
                // is grounded and not rolling, releases right and reads the speed reached.
                float Speed(ActionState crouch)
                {
                    KeyBindingsHandler.PerformAction(BindableAction.CROUCH, crouch, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                    // Presses a minute apart, so they are never a double tap (a dodge).
                    var time = new GameTime(System.TimeSpan.FromMinutes(++presses), System.TimeSpan.Zero);
                    KeyBindingsHandler.PerformAction(BindableAction.RIGHT, ActionState.PRESSED, p, time, SpaceGame._hud, null, 0, 0);
                    int n = 0;
                    _g.RunFramesUntil(() => ++n > 20 && p.IsOnGround() && !p._rolling);
                    KeyBindingsHandler.PerformAction(BindableAction.RIGHT, ActionState.RELEASED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                    return p.Speed;
                }
                // Walking is measured first, then crouching; the crouched flag is read while still
                // crouched.
                float walking = Speed(ActionState.RELEASED);
                float crouching = Speed(ActionState.PRESSED);
                bool crouched = p.isCrouched;
                // Stands back up before the asserts, so a failing assertion does not leave the
                // player crouched for later tests.
                Speed(ActionState.RELEASED);
                Assert.True(crouched);
                Assert.True(crouching < walking);
            });
        }
    
        [Fact]
        public void HoldingClimbTakesASixTileLadderOntoTheLedgeBesideItsTop()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Map map = p._map;
                // Away from the start: a floor, a steel ladder of 6 tiles and a dirt ledge left of
                // its top, in open air. The ladder faces left, so the player climbs on its right.
                IntPoint at = Map.GetTileLocAtPoint(p.CurGlobalCenter);
                // The layout sits 30 columns left of the player, with the ladder's top six rows
                // above the floor row.
                int ladder = at.X - 30, floor = at.Y, top = floor - 6;
                for (int x = ladder - 2; x <= ladder + 3; x++)
                    for (int y = top - 6; y <= floor; y++)
                        map.SetTileByID(x, y, y == floor || (x == ladder - 1 && y >= top) ? 2 : x == ladder && y >= top ? 201 : 0, true);
                // x is 18 px into the ladder's column, and y puts the player's feet on the floor
                // row's top edge.
                SpaceGame._map.Teleport(p, new Vector2(ladder * 32 + 18, floor * 32 - p.Height));
                KeyBindingsHandler.PerformAction(BindableAction.CLIMB, ActionState.PRESSED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                int n = 0;
                // Ends when the feet are at most 1 px below the top row's upper edge with the
                // player grounded, or after 400 frames.
                _g.RunFramesUntil(() => ++n > 400 || (p.Y + p.Height <= top * 32 + 1 && p.IsOnGround()));
                KeyBindingsHandler.PerformAction(BindableAction.CLIMB, ActionState.RELEASED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                Assert.InRange(p.Y + p.Height, top * 32 - 1, top * 32 + 1);
                // The player's centre must be over the ledge column, not still on the ladder.
                Assert.Equal(ladder - 1, Map.GetTileLocAtPoint(p.CurGlobalCenter).X);
                Assert.True(p.IsOnGround());
            });
        }

        [Fact]
        public void ALadderTopHoldsThePlayerLikeAFloor()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Map map = p._map;
                // Two steel ladder columns 4 tiles high on a floor; the player drops onto their top.
                IntPoint at = Map.GetTileLocAtPoint(p.CurGlobalCenter);
                // Two columns of tile 201, four rows high, 40 columns left of the start.
                int ladder = at.X - 40, floor = at.Y, top = floor - 4;
                for (int x = ladder - 1; x <= ladder + 2; x++)
                    for (int y = top - 8; y <= floor; y++)
                        map.SetTileByID(x, y, y == floor ? 2 : (x == ladder || x == ladder + 1) && y >= top ? 201 : 0, true);
                // Dropped from 64 px above the ladders' top, 12 px into the first column.
                SpaceGame._map.Teleport(p, new Vector2(ladder * 32 + 12, top * 32 - p.Height - 64));
                int n = 0;
                // n > 5 keeps the wait from ending before the drop has started.
                _g.RunFramesUntil(() => ++n > 200 || (n > 5 && p.IsOnGround()));
                // Feet within 1 px of the top row's upper edge: the ladders held the player
                // instead of letting them fall to the floor.
                Assert.InRange(p.Y + p.Height, top * 32 - 1, top * 32 + 1);
            });
        }

        [Fact]
        public void AWallInTheLastColumnStopsThePlayerWalkingLeftAcrossTheSeam()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Map map = p._map;
                // A floor across the left edge of the world and a dirt wall in the last column,
                // which the world wraps to the left of column 0.
                int last = map.GetNumCols() - 1, floor = Map.GetTileLocAtPoint(p.CurGlobalCenter).Y;
                for (int x = -3; x <= 6; x++)
                    for (int y = floor - 8; y <= floor; y++)
                        map.SetTileByID(MathUtils.LoopInt(last + 1, x), y, y == floor || x == -1 ? 2 : 0, true);
                // The player stands 8 px right of column 0's left edge, with the wall just beyond
                // it.
                SpaceGame._map.Teleport(p, new Vector2(8, floor * 32 - p.Height));
                p.DisruptTime = 0;
                KeyBindingsHandler.PerformAction(BindableAction.LEFT, ActionState.PRESSED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                int n = 0;
                float left = p.X;
                // Tracks the leftmost X over 60 frames of walking left, not just where the player
                // ends up.
                _g.RunFramesUntil(() => { left = Math.Min(left, p.X); return ++n > 60; });
                KeyBindingsHandler.PerformAction(BindableAction.LEFT, ActionState.RELEASED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                // The player stops flush against the wall, never inside it.
                Assert.InRange(left, -0.5f, 8f);
            });
        }

        [Fact]
        public void DamageNumbersFadeAndGo()
        {
            _g.InWorld(() =>
            {
                // The HUD's private static list of floating damage numbers, read by reflection; as
                // an IList its Count is read live on each frame.
                var shown = (System.Collections.IList)typeof(NewHUD).GetField("_floatingDamages",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                NewHUD.AddFloatingText(SpaceGame._map, SpaceGame._playerEntity.CurGlobalCenter, 5, Color.Red);
                Assert.NotEmpty(shown);
                DateTime end = DateTime.Now.AddSeconds(10);
                // Ten seconds of wall time, well within the fixture's minute.
                _g.RunFramesUntil(() => shown.Count == 0 || DateTime.Now > end);
                Assert.Empty(shown);
            });
        }

        [Fact]
        public void HostilitySurvivesASave()
        {
            _g.InWorld(() =>
            {
                Map map = SpaceGame._map;
                map.Hostility = 1;
                CommandHandler.HandleCommand("/disablespawning");
                Assert.True(SaveHandler.TryForceSave());
                // LoadWorld reads the saved world back as a separate map, and the assertion reads
                // that map's value.
                Assert.Equal(0, SpaceGame.LoadWorld("testworld").Hostility);
                // The live map's value is set again after the load.
                map.Hostility = 1;
            });
        }
    
        [Fact]
        public void AsteroidIntroPodFallsPastTheAIsCueAndLandsOnTheSurface()
        {
            _g.InWorld(() =>
            {
                Map map = SpaceGame.CreateNewMap("asteroid", MapSize.SMALL, MapGenType.STARTING_ASTEROID, 1, "sandbox", false);
                int col = map.GetNumCols() / 2, ground = map.GetHighestBlock(col);
                // The chosen column must have air at its top row and a solid tile at its highest
                // block, so the pod falls through open sky onto ground.
                Assert.True(map.GetTileUnsafe(col, 0).IsAir() && !map.GetTileUnsafe(col, ground).IsAir());
                // As SunnyIntro starts it: 4000 px above the map, thrusters at 14 s, AGIS hands over control at 23 s.
                var pod = new EscapePod(map, new Vector2(32 * (col - 4), -4000), null);
                var time = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
                int ms = 0;
                // Steps of 16 ms up to 120000 ms, 7500 updates at most; 14000 is 875 steps of 16,
                // so the thruster check hits it exactly.
                for (; !map.GetFlagValue("LANDED_ON_ASTEROID") && ms < 120000; ms += 16)
                {
                    if (ms == 14000)
                        pod.EngageHighThrusters();
                    pod.Update(time);
                }
                // The landing must come after 23 s of simulated time.
                Assert.True(ms > 23000);
                // The pod's bottom must lie between one tile above the ground row's top edge and 1
                // px below it.
                Assert.InRange(pod.Y + pod.Height, ground * 32 - 32, ground * 32 + 1);
            });
        }
    
        [Fact]
        public void CodexButtonIsBackWhenTheSavedPlayerEntersTheWorldAgain()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                p.SetFlagValue("HAS_CODEX_BUTTON", true);
                Assert.True(SaveHandler.TryForceSave());
                // The flag is read back from the saved player, not the live one.
                Assert.True(SaveHandler.RetrievePlayerEntity(p.PlayerId).GetFlagValue("HAS_CODEX_BUTTON"));
                // Reloading the state's content rebuilds the HUD from the player's flags.
                SpaceGame.GetState().LoadContent();
                bool found = false;
                // Scans the row at y = 40 every 4 px for a HUD button labelled "Bestiary".
                for (int x = 0; x < SpaceGame.SCREEN_WIDTH; x += 4)
                    found |= NewHUD.GetHUDButtonAtPoint(x, 40)?.Label == "Bestiary";
                Assert.True(found);
            });
        }
    
        [Fact]
        public void ChangeResCommandLaysTheHudOutForTheNewSize()
        {
            _g.InWorld(() =>
            {
                int width = SpaceGame.SCREEN_WIDTH;
                var before = NewHUD._newScrollSlots[0].X;
                // The width shrinks by 256, and the first scroll slot must move left by the same
                // 256.
                CommandHandler.HandleCommand("/changeres " + (width - 256) + " 600");
                // The finally block sets the resolution back even if the assertion fails.
                try { Assert.Equal(before - 256, NewHUD._newScrollSlots[0].X); }
                finally { CommandHandler.HandleCommand("/changeres " + width + " 720"); }
            });
        }
    
        [Fact]
        public void DeathAwayFromAXenolithDropsTheBackpack()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                // Cleared here, the opposite of the xenolith respawn test, so the death drops the
                // backpack.
                p.DummyHasAlienDevice = false;
                p.GetInventory().AddItemAutoStackRandom(GameFixture.Item("sol.apple_seed", 3));
                p.Health = 0;
                _g.RunFramesUntil(() => p.Dying);
                _g.RunFramesUntil(() => !p.Dying);
                Assert.True(p.Health > 0);
                // Item is used only for its type; after the respawn no apple seeds may be left in
                // the inventory.
                Assert.Equal(0, p.GetInventory().CountMatchingItemType(GameFixture.Item("sol.apple_seed").NewInventoryItemType));
            });
        }

        [Fact]
        public void AJumpjetHeldInTheAirStopsWhenItsFuelForTheJumpIsSpent()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                var jet = (MiningSuitJumpjetMk2)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.MINING_SUIT_JUMPJET_MK2);
                jet.equipPlayer(p, true);
                // 60 columns right of the map's middle and 40 tiles above its highest block, so
                // the jet fires in open air.
                int n = 0, x = SpaceGame._map.GetNumCols() / 2 + 60;
                // Open sky over the surface, well clear of any ledge the previous cases left the player on.
                p.X = x * 32;
                p.Y = (SpaceGame._map.GetHighestBlock(x) - 40) * 32;
                // Waits until the player is falling, so the jump press comes in midair.
                _g.RunFramesUntil(() => ++n > 5 && p.VelY > 0);
                // Energy is topped up so that running out of energy cannot be what stops the
                // thrust.
                p.Energy = p.MaxEnergy;
                KeyBindingsHandler.PerformAction(BindableAction.JUMP, ActionState.PRESSED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                _g.RunFramesUntil(() => jet._active);
                bool started = jet._active;
                n = 0;
                // 1.5 s of holding jump, twice the jumpjet's 0.7 s of thrust for one jump.
                DateTime end = DateTime.Now.AddSeconds(1.5);
                // At least 90 frames and 1.5 s of wall time, whichever is later.
                _g.RunFramesUntil(() => ++n > 90 && DateTime.Now > end);
                bool thrusting = jet._active;
                float energy = p.Energy;
                KeyBindingsHandler.PerformAction(BindableAction.JUMP, ActionState.RELEASED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                // The jet is removed and health restored after the landing, since the fall can
                // hurt.
                p.Equipment.UnequipSlot(EquipSlot.BACK);
                _g.RunFramesUntil(() => p.IsOnGround());
                p.Health = p.MaxHealth;
                // Thrust started, ended while jump was still held, and energy was left: the
                // per-jump thrust limit stopped it.
                Assert.True(started);
                Assert.True(energy > 0);
                Assert.False(thrusting);
            });
        }

        [Fact]
        public void SmashTurnsOnlyTheCarriedSuitPiecesIntoScrap()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                // Emptied first so the two helmets are the only suit pieces carried; /smash must
                // yield exactly two scrap.
                p.GetInventory().ClearContentsSafe();
                for (int i = 0; i < 2; i++)
                    p.GetInventory().AddItemAutoStackRandom(InventoryItemHandler.GetNewItemByItemType(InventoryItemType.HEPHAESTUS_MINING_SUIT_HELMET));
                CommandHandler.HandleCommand("/smash");
                Assert.Equal(2, p.GetInventory().CountMatchingItemType(InventoryItemType.COMPOSITE_SCRAP));
                _g.RunFramesUntil(() => !p.Dying);
            });
        }

        [Fact]
        public void AMeleeStaminaCostEffectChangesTheMeleeCostNotTheMovementCost()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                // A melee stamina cost effect of -0.5 added to the player.
                StatusEffect effect = StatusEffect.GetStatusEffectByType(StatusEffectType.MELEE_STAMINA_COST, p, 60000f, -0.5f, false);
                p.AddStatusEffect(effect);
                int n = 0;
                // Two frames let the effect apply before the percentages are read.
                _g.RunFramesUntil(() => ++n > 2);
                // Marked dead so it does not stay on the player after this test.
                effect.IsDead = true;
                // 1 + (-0.5) gives 0.5 for melee, while movement stays at 1; both compared to
                // three decimal places.
                Assert.Equal(0.5f, p.LivingEntityStatusEffects.MeleeStaminaCostPercent, 3);
                Assert.Equal(1f, p.LivingEntityStatusEffects.MovementStaminaCostPercent, 3);
            });
        }
    }
}
