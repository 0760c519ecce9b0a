/*
 * Drives the player through typed commands, backpack stacking, crafting and bound keys in the
 * shared new world. The last test checks that key bindings are saved and loaded. Movement tests
 * send bound actions and then run frames, letting the game's physics act before they measure
 * position or velocity. Item counts are read through the backpack by item type, so other stacks
 * the player already holds do not upset them. The key binding test needs no world, so it runs
 * directly on the game thread and saves the defaults back when it ends.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Crafting;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.IO;
using SignsOfLife.UI.Gumps;
using SignsOfLife.XML;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>Typed commands, inventory, crafting and key bindings on the player in a new world.</summary>
    [Collection("Game")]
    public class PlayTests
    {
        private readonly GameFixture _g;
        public PlayTests(GameFixture g) { _g = g; }

        /// <summary>
        /// Counts every item in the backpack whose type matches that of the item with the given
        /// unique ID.
        /// </summary>
        private static int Count(string id) =>
            SpaceGame._playerEntity.GetInventory().CountMatchingItemType(GameFixture.Item(id).NewInventoryItemType);

        /// <summary>
        /// The count is taken before and after, because the backpack may already hold corn seeds.
        /// An amount of "five" must add nothing, leaving the count at before + 5.
        /// </summary>
        [Fact]
        public void ItemCommandPutsAStackInTheBackpackAndABadAmountNothing()
        {
            _g.InWorld(() =>
            {
                int before = Count("sol.corn_seed");
                string item = "/item " + (int)GameFixture.Item("sol.corn_seed").NewInventoryItemType;
                Assert.True(CommandHandler.HandleCommand(item + " 5"));
                Assert.Equal(before + 5, Count("sol.corn_seed"));
                CommandHandler.HandleCommand(item + " five");
                Assert.Equal(before + 5, Count("sol.corn_seed"));
            });
        }

        /// <summary>
        /// With 32-pixel tiles, "/tp 10 5" centres the player on column 10 (10 * 32 + 16 = 336)
        /// with their feet at 5 * 32 = 160. "up 3" then lifts them 3 * 32 = 96 pixels.
        /// </summary>
        [Fact]
        public void TeleportCommandTakesTilesOrDirections()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                CommandHandler.HandleCommand("/tp 10 5");
                Assert.Equal(new Vector2(336 - p.Width / 2, 160 - p.Height), new Vector2(p.X, p.Y));
                CommandHandler.HandleCommand("/tp up 3");
                Assert.Equal(160 - p.Height - 96, p.Y);
            });
        }

        /// <summary>
        /// The two apple seed stacks merge into one and the banana seeds stay apart, giving two
        /// entries. Removing 5 of the 7 apple seeds returns 5 and leaves 2.
        /// </summary>
        [Fact]
        public void SameItemsStackAndOthersStaySeparate()
        {
            _g.InWorld(() =>
            {
                var bag = SpaceGame._playerEntity.GetInventory();
                bag.ClearContentsSafe();
                bag.AddItemAutoStackRandom(GameFixture.Item("sol.apple_seed", 3));
                bag.AddItemAutoStackRandom(GameFixture.Item("sol.apple_seed", 4));
                bag.AddItemAutoStackRandom(GameFixture.Item("sol.bana_seed", 2));
                Assert.Equal(2, bag.Contents.Count);
                Assert.Equal(7, Count("sol.apple_seed"));
                Assert.Equal(5, bag.RecursivelyRemoveMatching(GameFixture.Item("sol.apple_seed").NewInventoryItemType, 5));
                Assert.Equal(2, Count("sol.apple_seed"));
            });
        }

        [Fact]
        public void CraftingTakesMaterialsAndGivesTheResultOnlyWhenAllAreHeld()
        {
            _g.InWorld(() =>
            {
                // The recipe file is written into the fixture's temporary user data folder, so
                // nothing lands in the game's own data.
                string xml = Path.Combine(_g.UserData, "recipes.xml");
                File.WriteAllText(xml, "<RecipeData><recipe name=\"Test Juicy\" category=\"Test\"><requiredMaterial inventoryItemType=\"sol.apple_seed\" requiredAmount=\"3\"/>" +
                    "<result inventoryItemType=\"sol.juicy_seed\" resultAmount=\"2\"/></recipe></RecipeData>");
                Config.LoadRecipeData(xml);
                Recipe recipe = Config.GetRecipes().Find(r => r.Name == "Test Juicy");
                CraftingWindow window = SpaceGame._hud._craftingWindow;
                var bag = SpaceGame._playerEntity.GetInventory();
                bag.ClearContentsSafe();
                bag.AddItemAutoStackRandom(GameFixture.Item("sol.apple_seed", 2));
                // With 2 of the 3 seeds needed, crafting fails and takes nothing. With 4 it
                // succeeds, using 3 seeds and leaving 1, and it gives 2 seeds of the result.
                Assert.False(window.Craft(recipe));
                Assert.Equal(2, Count("sol.apple_seed"));
                bag.AddItemAutoStackRandom(GameFixture.Item("sol.apple_seed", 2));
                Assert.True(window.Craft(recipe));
                Assert.Equal(1, Count("sol.apple_seed"));
                Assert.Equal(2, Count("sol.juicy_seed"));
            });
        }

        [Fact]
        public void BoundKeysWalkAndJumpThePlayer()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                void Act(BindableAction action, ActionState state) =>
                    KeyBindingsHandler.PerformAction(action, state, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                float lastY = float.NaN;
                // The player has settled once they are on the ground and Y matches the previous
                // frame. The first check never passes because lastY starts as NaN.
                void Settle() => _g.RunFramesUntil(() => { bool still = p.IsOnGround() && p.Y == lastY; lastY = p.Y; return still; });
                Settle();
                float x = p.X;
                Act(BindableAction.RIGHT, ActionState.PRESSED);
                int frames = 0;
                _g.RunFramesUntil(() => ++frames > 40);
                Act(BindableAction.RIGHT, ActionState.RELEASED);
                Assert.True(p.X > x + 8);
                Settle();
                float y = p.Y, top = p.Y;
                Act(BindableAction.JUMP, ActionState.PRESSED);
                frames = 0;
                // Screen Y grows downward, so the smallest Y over 20 frames is the top of the
                // jump. It must be more than 16 pixels above the starting Y.
                _g.RunFramesUntil(() => { top = System.Math.Min(top, p.Y); return ++frames > 20; });
                Act(BindableAction.JUMP, ActionState.RELEASED);
                Assert.True(top < y - 16);
            });
        }

        [Fact]
        public void XenoidDoubleJumpPackGivesASecondJumpInTheAir()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                void Jump(ActionState state) =>
                    KeyBindingsHandler.PerformAction(BindableAction.JUMP, state, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                p.GetInventory().ClearContentsSafe();
                CommandHandler.HandleCommand("/ITEM " + (int)InventoryItemType.XENOID_DOUBLE_JUMP_BACKPACK);
                var pack = (XenoidDoubleJumpBackpack)p.GetInventory().Contents.Find(i => i is XenoidDoubleJumpBackpack);
                pack.Use(p, SpaceGame._hud, SpaceGame._map);
                _g.RunFramesUntil(() => p.IsOnGround());
                Jump(ActionState.PRESSED);
                // The first jump is held until the player leaves the ground and then released. The
                // wait for VelY to reach zero or more stops the player at the apex, where the
                // second press is made.
                _g.RunFramesUntil(() => !p.IsOnGround());
                Jump(ActionState.RELEASED);
                _g.RunFramesUntil(() => p.VelY >= 0);
                float apex = p.Y, top = p.Y;
                Jump(ActionState.PRESSED);
                int frames = 0;
                // The frame count must pass 1 before a falling VelY ends the wait, so the second
                // jump gets at least one frame to lift the player. The top must rise more than 16
                // pixels above the apex.
                _g.RunFramesUntil(() => { top = System.Math.Min(top, p.Y); return ++frames > 1 && p.VelY > 0; });
                Jump(ActionState.RELEASED);
                // The pack is unequipped and taken out of the equipment window before the
                // assertion, so a failure does not leave it worn.
                pack.unEquipPlayer(p, false);
                SpaceGame._hud.getEquipWindow().RemoveItem(pack, true, -1, false);
                Assert.True(top < apex - 16);
            });
        }

        [Fact]
        public void DoubleTappingADirectionDodgesButSlowTapsDoNot()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Settings.DodgeType = 0;
                p.Stamina = p.MaxStamina;
                void Tap(int ms)
                {
                    var time = new GameTime(System.TimeSpan.FromMilliseconds(ms), System.TimeSpan.FromMilliseconds(16));
                    KeyBindingsHandler.PerformAction(BindableAction.LEFT, ActionState.PRESSED, p, time, SpaceGame._hud, null, 0, 0);
                    KeyBindingsHandler.PerformAction(BindableAction.LEFT, ActionState.RELEASED, p, time, SpaceGame._hud, null, 0, 0);
                }
                // Taps happen at these game times in milliseconds. A gap of 600 ms spends no
                // stamina, so it is no dodge. The next tap, 200 ms later, spends stamina.
                Tap(100000);
                Tap(100600);
                Assert.Equal(p.MaxStamina, p.Stamina);
                Tap(100800);
                Assert.True(p.Stamina < p.MaxStamina);
            });
        }

        [Fact]
        public void ReboundKeyIsSavedLoadedAndTakenFromItsOldAction()
        {
            // This test needs no world, so it runs straight on the game thread rather than through
            // InWorld.
            _g.Run(() =>
            {
                Keys jump = KeyBindingsHandler.GetBoundKey(BindableAction.JUMP);
                // Moving the jump key to RUN must take it away from JUMP. The save, reset and load
                // then prove the binding comes from disk.
                KeyBindingsHandler.Rebind(BindableAction.RUN, jump);
                KeyBindingsHandler.Save();
                KeyBindingsHandler.SetDefaults();
                KeyBindingsHandler.Load();
                Assert.Equal(jump, KeyBindingsHandler.GetBoundKey(BindableAction.RUN));
                Assert.NotEqual(jump, KeyBindingsHandler.GetBoundKey(BindableAction.JUMP));
                // The defaults are restored and saved so later tests and the saved bindings file
                // start from the defaults.
                KeyBindingsHandler.SetDefaults();
                KeyBindingsHandler.Save();
            });
        }
    }
}
