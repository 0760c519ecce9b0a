/*
 * Checks that a personnel elevator carries a standing player to the row of the shaft that is
 * right-clicked. The test builds a shaft 12 rows high above the ground. Its centre column gets one
 * tile ID at rows 1 and 9 and another on the other rows, and the two columns on each side are
 * emptied. It then sets the car and the player on it, forces power on and clicks six rows higher.
 * The finally block undoes every change so later tests in the shared game collection start from
 * the same world.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Furniture;
using SignsOfLife.Maps;
using SignsOfLife.UI;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>An elevator in a shaft of the shaft and floor tiles the player builds.</summary>
    [Collection("Game")]
    public class ElevatorTests
    {
        private readonly GameFixture _g;
        public ElevatorTests(GameFixture g) { _g = g; }

        [Fact]
        public void RightClickingTheShaftAboveCarriesThePlayerUpToThatRow()
        {
            _g.InWorld(() =>
            {
                PlayerEntity player = SpaceGame._playerEntity;
                Map map = SpaceGame._map;
                Vector2 pos = player.Pos;
                // The shaft column is 160 tiles left of the map's middle. y is the highest block
                // there, so row y - 1 is the first row of open air above the ground.
                int x = map.GetNumCols() / 2 - 160, y = map.GetHighestBlock(x);
                for (int dy = 1; dy <= 12; dy++)
                    for (int dx = -2; dx <= 2; dx++)
                        map.SetTileByID(x + dx, y - dy, dx != 0 ? 0 : dy == 1 || dy == 9 ? 1301 : 1300, false);
                var car = (Elevator)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.PERSONNEL_ELEVATOR);
                // Tiles are 32 pixels, so x * 32 + 16 is the centre of column x. Subtracting half
                // the car's width centres the car on the shaft.
                car.X = x * 32 + 16 - car.Width / 2;
                car.Y = (y - 1) * 32;
                map.ManagedAddItem(car);
                player.X = car.CurGlobalCenter.X - player.Width / 2;
                player.Y = car.Y - player.Height - 2;
                int frames = 0;
                var hidden = new System.Collections.Generic.List<UIElement>();
                _g.RunFramesUntil(() => ++frames > 30);
                Map.OverridePowerOn = true;
                try
                {
                    // The click target is the centre of row y - 7, six rows above the car's row.
                    // It is turned into screen coordinates because the car reads the mouse in
                    // screen space.
                    Vector2 target = SpaceGame.GetCamera().WorldToScreen(new Vector2(x * 32 + 16, (y - 7) * 32 + 16));
                    // A window an earlier test left open there would take the click.
                    for (UIElement ui; (ui = SpaceGame._hud.getUIElementAtPoint((int)target.X, (int)target.Y)) != null; hidden.Add(ui))
                        ui.Hidden = true;
                    // The sixth argument of MouseState is the right button, so this is a
                    // right-click at the target, with no wheel movement.
                    GameInput._currentMouseState = new MouseState((int)target.X, (int)target.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released);
                    car.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)), map);
                    // Frames run until the car reaches the clicked row. The limit of 400 frames
                    // stops the wait if the car never arrives, and the assertions then report the
                    // failure.
                    _g.RunFramesUntil(() => car.Y <= (y - 7) * 32 || ++frames > 400);
                    Assert.Equal((y - 7) * 32, car.Y);
                    // The player's feet must be within 8 pixels of the car's top, which shows the
                    // player rode up with the car.
                    Assert.InRange(player.Y + player.Height, car.Y - 8, car.Y + 8);
                }
                finally
                {
                    Map.OverridePowerOn = false;
                    hidden.ForEach(ui => ui.Hidden = false);
                    map.RemoveItemFromWorld(car);
                    player.Pos = pos;
                }
            });
        }
    }
}
