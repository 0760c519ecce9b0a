using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems.Melee.Shields;
using SignsOfLife.States;
using SignsOfLife.UI.Containers;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>The shield a player raises where they aim is worn from the equip window.</summary>
    [Collection("Game")]
    public class AimTests
    {
        private readonly GameFixture _g;
        public AimTests(GameFixture g) { _g = g; }

        /// <summary>Presses the left button at one point and lets it go at another, through GameInput.</summary>
        private static void Drag(Vector2 from, Vector2 to)
        {
            foreach ((Vector2 at, bool down) in new[] { (from, false), (from, true), (to, true), (to, false) })
            {
                GameInput._oldMouseState = GameInput._currentMouseState;
                GameInput._currentMouseState = new MouseState((int)at.X, (int)at.Y, 0, down ? ButtonState.Pressed : ButtonState.Released,
                    ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
                typeof(GameInput).GetMethod("UpdateMouseUI", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(((GameState)SpaceGame.GetState())._input, new object[] { SpaceGame._playerEntity, SpaceGame._hud, SpaceGame._map });
            }
        }

        [Fact]
        public void ShieldDroppedOnTheEquipWindowIsWornAndDraggedBackComesOff()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Inventory bag = p.GetInventory();
                bag.ClearContentsSafe();
                bag.SetSimple(false);
                bag.Hidden = false;
                bag.X = 0;
                bag.Y = 0;
                p.IsMenuOpen = true;
                CommandHandler.HandleCommand("/ITEM 673");
                InventoryItem shield = bag.Contents.Find(i => i is Shield);
                var window = SpaceGame._hud._equipWindow;
                window.Hidden = false;
                window.X = 600;
                window.Y = 0;
                Drag(new Vector2(shield.LocalX + shield.Width / 2, shield.LocalY + shield.Height / 2), new Vector2(window.X + 10, window.Y + 10));
                Assert.Same(shield, p.Equipment.Shield);
                Drag(new Vector2(window.X + window._equipShieldBounds.Center.X, window.Y + window._equipShieldBounds.Center.Y), new Vector2(200, 200));
                Assert.Null(p.Equipment.Shield);
                Assert.Same(bag, shield.getContainer());
                bag.Hidden = window.Hidden = true;
            });
        }
    }
}
