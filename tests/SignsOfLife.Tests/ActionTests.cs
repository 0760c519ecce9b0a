/*
 * xUnit tests that drive a live game world from the shared GameFixture of the "Game" collection,
 * each running its body inside _g.InWorld. Every test begins with Ready, which resets the player
 * and its surroundings and then runs frames until the player stands on the ground. Input is fed
 * either by writing GameInput's mouse state fields directly or by calling input handlers and
 * private methods, and private state is read back through Field by reflection. Results are checked
 * on game state or, for drawing, on pixels read from the back buffer. Settings a test changes are
 * not restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Dialogue;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Furniture;
using SignsOfLife.IO;
using SignsOfLife.States;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>Player actions reached by clicks and keys: furniture, pickup, dialogue, chat and the map.</summary>
    [Collection("Game")]
    public class ActionTests
    {
        private readonly GameFixture _g;
        public ActionTests(GameFixture g) { _g = g; }

        /// <summary>
        /// Only non-public fields are found, since BindingFlags.Public is absent. For a static
        /// field, pass null for o together with the declaring type, because o.GetType() needs an
        /// instance. A wrong name makes GetField return null, and GetValue then throws
        /// NullReferenceException.
        /// </summary>
        private static object Field(object o, string name, Type type = null) =>
            (type ?? o.GetType()).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(o);

        /// <summary>
        /// The predicate first turns true on its (count + 1)th call, so Frames(2) stops on the
        /// third check.
        /// </summary>
        private void Frames(int count)
        {
            int n = 0;
            _g.RunFramesUntil(() => ++n > count);
        }

        /// <summary>
        /// The current state is moved into the old one before the new state is set. Two calls at
        /// one point, first released and then pressed, therefore leave the old state released and
        /// the current state pressed.
        /// </summary>
        private static void MouseAt(Vector2 screen, ButtonState left = ButtonState.Released)
        {
            GameInput._oldMouseState = GameInput._currentMouseState;
            GameInput._currentMouseState = new MouseState((int)screen.X, (int)screen.Y, 0, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        }

        /// <summary>Pixels at least this bright in a screen rectangle of the last frame.</summary>
        private static int BrightPixels(Rectangle rect, Func<Color, bool> match)
        {
            var gd = SpaceGame.GetGraphicsDevice();
            var data = new Color[rect.Width * rect.Height];
            gd.GetBackBufferData(rect, data, 0, data.Length);
            int count = 0;
            foreach (Color c in data) if (match(c)) count++;
            return count;
        }

        /// <summary>The player on its feet with empty hands, nothing said and no creature near.</summary>
        private PlayerEntity Ready()
        {
            PlayerEntity p = SpaceGame._playerEntity;
            if (p.IsMounted) p.Stand();
            p.ResetHeldItem();
            p.MovingLeft = p.MovingRight = p.LeftMouseDown = p.RightMouseDown = false;
            p.Health = p.MaxHealth;
            DialogueHandler.CleanUp();
            SpaceGame._inGameMenuOpen = false;
            // toggleMenu flips the menu, so it is called only while the menu is open.
            if (p.IsMenuOpen) GameInput.toggleMenu(p);
            SpaceGame._hud.RemoveAllTempUIElements();
            // The loop walks a copy of NearbyMobs, so removing mobs cannot change the list being
            // enumerated. Tall grass (TALL_GRASS_0) is the only kind left in place.
            foreach (LivingEntity mob in new List<LivingEntity>(p.CurChunk.NearbyMobs))
                if (mob.LivingEntityType != LivingEntityType.TALL_GRASS_0) SpaceGame._map.RemoveMob(mob);
            // Ready returns only once the player is not Dying and is on the ground.
            _g.RunFramesUntil(() => !p.Dying && p.IsOnGround());
            return p;
        }

        private static InventoryItem PlaceAtPlayer(InventoryItem item)
        {
            PlayerEntity p = SpaceGame._playerEntity;
            // An X that is already set (non-zero) is kept; otherwise the item is centred on the
            // player, so an item really meant for X 0 is moved too. Y lines up the item's bottom
            // with the player's feet: a player with Y 100 and height 48 and an item 16 high gives
            // Y 132.
            item.X = item.X != 0 ? item.X : p.CurGlobalCenter.X - item.Width / 2;
            item.Y = p.Y + p.Height - item.Height;
            SpaceGame._map.ManagedAddItem(item);
            return item;
        }

        [Fact]
        public void RightClickedBedIsWalkedToAndSleptInAndMovingStandsUp()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = Ready();
                GameState state = (GameState)SpaceGame.GetState();
                InventoryItem bed = new TechBed();
                // The bed is placed so that its use spot, bed X plus UseAnimationOffset.X, falls
                // at the player's X.
                bed.X = p.X - bed.UseAnimationOffset.X;
                PlaceAtPlayer(bed);
                Frames(5);
                // After the five frames, the player is put back on that use spot in case it moved.
                p.X = bed.X + bed.UseAnimationOffset.X;
                state._input.UseAtPoint(p, bed.CurGlobalCenter);
                _g.RunFramesUntil(() => (bool)Field(state, "_sleeping"));
                Assert.True((bool)Field(state, "_sleeping"));
                Assert.True(p.IsMounted && bed.EntitySittingOnMe == p);
                // A single HandleState call with MovingRight set must both unmount the player and
                // clear _sleeping.
                p.MovingRight = true;
                p.HandleState();
                p.MovingRight = false;
                Assert.False(p.IsMounted);
                Assert.False((bool)Field(state, "_sleeping"));
                SpaceGame._map.RemoveItemFromWorld(bed);
            });
        }

        [Fact]
        public void GrabLaserBringsAnItemIntoTheBackpack()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = Ready();
                p.GiveAllMegIfNeeded();
                // With both pickup settings off, only the grab laser can move the ingot into the
                // inventory.
                Settings.AutoPickup = 0;
                Settings.HolsterToPickupItems = 0;
                InventoryItem ingot = PlaceAtPlayer(InventoryItemHandler.GetNewItemByItemType(InventoryItemType.COPPER_INGOT));
                Frames(2);
                int before = p.GetInventory().CountMatchingItemType(ingot.NewInventoryItemType);
                // Subtracting _screenGameFieldPosition turns the ingot's world centre into the
                // screen position for the mouse.
                MouseAt(ingot.CurGlobalCenter - SpaceGame._map._screenGameFieldPosition);
                // One update with a 16 ms frame time must complete the grab.
                p._grabLaser.PrimaryAttackUpdate(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)), p);
                Assert.False(ingot.IsInWorld);
                Assert.Equal(before + 1, p.GetInventory().CountMatchingItemType(ingot.NewInventoryItemType));
            });
        }

        [Fact]
        public void WalkingOverAnItemWithEmptyHandsPicksItUpWhenHolsterToPickUpIsOn()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = Ready();
                p.GiveAllMegIfNeeded();
                Settings.AutoPickup = 0;
                // AutoPickup is off here, so the pickup has to come from HolsterToPickupItems
                // together with the empty hands left by Ready.
                Settings.HolsterToPickupItems = 1;
                InventoryItem ingot = PlaceAtPlayer(InventoryItemHandler.GetNewItemByItemType(InventoryItemType.COPPER_INGOT));
                int n = 0;
                // The wait gives up after 120 frames. Because || stops early, n grows only while
                // the ingot is still in the world.
                _g.RunFramesUntil(() => !ingot.IsInWorld || ++n > 120);
                Assert.False(ingot.IsInWorld);
                Assert.Contains(ingot, p.GetInventory().Contents);
            });
        }

        [Fact]
        public void ClickingEndClosesAGISDialogue()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = Ready();
                p.AIEntity.SayQuiet(AIEmotionalStateType.AI_NORMAL, "Testing.");
                // The newest dialogue box is the last entry in DialogueHandler's private static
                // _curDialogues list.
                var boxes = (List<DialogueBox>)Field(null, "_curDialogues", typeof(DialogueHandler));
                DialogueBox box = boxes[boxes.Count - 1];
                Frames(1);
                Rectangle bounds = (Rectangle)Field(box, "_bounds");
                // The click point is 20 px left of and 8 px above the box's bottom-right corner in
                // world space, then converted to screen coordinates.
                Vector2 end = SpaceGame.GetCamera().WorldToScreen(new Vector2(bounds.Right - 20, bounds.Bottom - 8));
                GameState state = (GameState)SpaceGame.GetState();
                MethodInfo mouseUI = typeof(GameInput).GetMethod("UpdateMouseUI", BindingFlags.NonPublic | BindingFlags.Instance);
                // A released state followed by a pressed state gives a press at the same point.
                // UpdateMouseUI is private, so it is invoked by reflection with the player, the
                // HUD and the map.
                MouseAt(end);
                MouseAt(end, ButtonState.Pressed);
                mouseUI.Invoke(state._input, new object[] { p, SpaceGame._hud, SpaceGame._map });
                // The release is set only after the invoke, so the box must already be dead and
                // completed by the press alone.
                MouseAt(end);
                Assert.True(box.IsDead && box.CompletedDialogue);
            });
        }

        [Fact]
        public void SaidTextIsDrawnOverThePlayer()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = Ready();
                p.ChatLines.Clear();
                p._mapToggledOn = false;
                Frames(150);
                Vector2 head = SpaceGame.GetCamera().WorldToScreen(new Vector2(p.CurGlobalCenter.X, p.Y));
                // The box is 120×40, centred on the head's X and ending at the head's Y. For
                // example, a head at (400, 200) gives x 340 to 460 and y 160 to 200.
                var above = new Rectangle((int)head.X - 60, (int)head.Y - 40, 120, 40);
                Func<Color, bool> white = c => c.R > 240 && c.G > 240 && c.B > 240;
                int before = BrightPixels(above, white);
                p.AddChatLine("hello there");
                Frames(1);
                // One frame after the line is added, it must add more than 20 near-white pixels
                // (every channel above 240) inside that box.
                Assert.True(BrightPixels(above, white) > before + 20);
            });
        }

        [Fact]
        public void MapKeyTogglesTheWristMapOverlay()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = Ready();
                p.GiveAllMegIfNeeded();
                // The opened map is detected afterwards by any Color.HotPink pixel anywhere on the
                // screen.
                Settings.MinimapType = 0;
                p._mapToggledOn = false;
                // A press followed by a release forms one toggle, and 200 frames then pass before
                // the check.
                KeyBindingsHandler.PerformAction(BindableAction.WRIST_MAP, ActionState.PRESSED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                KeyBindingsHandler.PerformAction(BindableAction.WRIST_MAP, ActionState.RELEASED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                Frames(200);
                Assert.True(SpaceGame._hud.IsMinimapOpen());
                Assert.True(BrightPixels(SpaceGame.GetScreenRect(), c => c == Color.HotPink) > 0);
                // A second press on its own, with no release and no frame run, must already clear
                // _mapToggledOn.
                KeyBindingsHandler.PerformAction(BindableAction.WRIST_MAP, ActionState.PRESSED, p, new GameTime(), SpaceGame._hud, null, 0, 0);
                Assert.False(p._mapToggledOn);
            });
        }
    }
}
