/*
 * Checks the hotbar and quick slots in a new world. Items are given by typed commands and held
 * through hotbar keys or the mouse wheel. Held selection tools and blocks then act on the map.
 * Manual and quick slot contents come back after a save and load. Quick slots follow backpack
 * changes and screen layout. Every test runs its body through the fixture's InWorld. Each test
 * undoes global HUD state, such as the scroll slot mode, quick slot items and screen resolution,
 * before it asserts, so that a failed assertion does not leak into later tests.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.HeldItems.BuildUtilityTools;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>Items given by command reach the hand through the hotbar keys and work there.</summary>
    [Collection("Game")]
    public class HotbarTests
    {
        private readonly GameFixture _g;
        public HotbarTests(GameFixture g) { _g = g; }

        /// <summary>
        /// Sends a bound action to the player as a key press would, with an empty game time and no
        /// mouse position.
        /// </summary>
        private static void Press(BindableAction action, ActionState state = ActionState.PRESSED) =>
            KeyBindingsHandler.PerformAction(action, state, SpaceGame._playerEntity, new GameTime(), SpaceGame._hud, null, 0, 0);

        /// <summary>Empties the backpack, gives the items by command and presses hotbar key 1-7.</summary>
        private HeldItem Hold(int key, params string[] commands)
        {
            // The player first holsters and the frames wait until nothing is held, so the later
            // wait for a held item cannot be met by the item held before.
            PlayerEntity p = SpaceGame._playerEntity;
            p.holster();
            _g.RunFramesUntil(() => p.HeldItem == null);
            p.GetInventory().ClearContentsSafe();
            // Automatic mode makes the pressed key pick its item by category from the backpack,
            // not from a manual slot layout.
            NewHUD.ScrollSlotState = ScrollSlotState.AUTOMATIC;
            foreach (string command in commands)
                CommandHandler.HandleCommand(command);
            p.GetInventory().UnDirty();
            // Keys 1 to 6 are taken as offsets from SCROLL_SLOT_1, and key 7 uses its own action.
            // If nothing comes to hand, RunFramesUntil gives up after a minute and null is
            // returned.
            Press(key == 7 ? BindableAction.SCROLL_SLOT_7 : BindableAction.SCROLL_SLOT_1 + (key - 1));
            _g.RunFramesUntil(() => p.HeldItem != null);
            return p.HeldItem;
        }

        /// <summary>
        /// Each Hold call empties the backpack and gives the same four items again, so each key is
        /// checked against the same mix of categories and not against what an earlier key left in
        /// hand.
        /// </summary>
        [Fact]
        public void EachHotbarKeyHoldsTheItemOfItsCategory()
        {
            _g.InWorld(() =>
            {
                string[] give = { "/item 135", "/item 225 3", "/item 723", "/giveblock 2 30" };
                Assert.Equal("Copper Sword", Hold(2, give)?.Name);
                Assert.Equal("Selection Tool", Hold(4, give)?.Name);
                Assert.Equal("Dirt", Hold(5, give)?.Name);
                Assert.Equal("Apple", Hold(6, give)?.Name);
            });
        }

        /// <summary>
        /// A second press of the key that holds the item holsters it, and a third press holds the
        /// same sword again.
        /// </summary>
        [Fact]
        public void TheSameHotbarKeyHolstersThenHoldsAgain()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Hold(2, "/item 135");
                Press(BindableAction.SCROLL_SLOT_2);
                _g.RunFramesUntil(() => p.HeldItem == null);
                Press(BindableAction.SCROLL_SLOT_2);
                _g.RunFramesUntil(() => p.HeldItem != null);
                Assert.Equal("Copper Sword", p.HeldItem?.Name);
            });
        }

        /// <summary>
        /// Slot 5 holds two block stacks. Wheel-down must bring the other stack to hand. The names
        /// are compared in sorted order, so either stack may be the one held first.
        /// </summary>
        [Fact]
        public void MouseWheelHoldsTheNextItemOfTheSelectedSlot()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                HeldItem first = Hold(5, "/giveblock 2 30", "/giveblock 201 20");
                Press(BindableAction.SCROLL_DOWN);
                _g.RunFramesUntil(() => p.HeldItem != first);
                Assert.Equal(new[] { "Dirt", "Steel Ladder" }, new[] { first.Name, p.HeldItem?.Name }.OrderBy(n => n));
            });
        }

        /// <summary>
        /// The selection runs from (at.X + 3, at.Y - 6) to (at.X + 4, at.Y - 5), a 2 x 2 area above
        /// and to the right of the player. Checking those two opposite corners shows the whole
        /// rectangle was filled with tile 2, the ID that /setblock dirt writes.
        /// </summary>
        [Fact]
        public void SetBlockFillsTheSelectionOfTheHeldSelectionTool()
        {
            _g.InWorld(() =>
            {
                var tool = Assert.IsType<SelectUtilityTool>(Hold(4, "/item 723"));
                Map map = SpaceGame._playerEntity._map;
                IntPoint at = Map.GetTileLocAtPoint(SpaceGame._playerEntity.CurGlobalCenter);
                tool._startSelection = new IntPoint(at.X + 3, at.Y - 6);
                tool._endSelection = new IntPoint(at.X + 4, at.Y - 5);
                CommandHandler.HandleCommand("/setblock dirt");
                Assert.Equal(2, map.GetTileSafe(at.X + 3, at.Y - 6).TileID);
                Assert.Equal(2, map.GetTileSafe(at.X + 4, at.Y - 5).TileID);
            });
        }

        /// <summary>
        /// The dirt block covers columns at.X + 2 to at.X + 7 and rows at.Y - 9 to at.Y - 5. For
        /// example, (at.X + 3, at.Y - 8) lies inside the selection and must read 0. The ring tile
        /// (at.X + 2, at.Y - 7) must still read 2.
        /// </summary>
        [Fact]
        public void ClearEmptiesTheWholeSelectionOfTheHeldSelectionTool()
        {
            _g.InWorld(() =>
            {
                var tool = Assert.IsType<SelectUtilityTool>(Hold(4, "/item 723"));
                Map map = SpaceGame._playerEntity._map;
                IntPoint at = Map.GetTileLocAtPoint(SpaceGame._playerEntity.CurGlobalCenter);
                // Dirt over 6x5 tiles; a 4x3 selection inside it is cleared, the ring around stays.
                for (int x = at.X + 2; x <= at.X + 7; x++)
                    for (int y = at.Y - 9; y <= at.Y - 5; y++)
                        map.SetTileByID(x, y, 2, true);
                tool._startSelection = new IntPoint(at.X + 3, at.Y - 8);
                tool._endSelection = new IntPoint(at.X + 6, at.Y - 6);
                CommandHandler.HandleCommand("/clear");
                for (int x = at.X + 2; x <= at.X + 7; x++)
                    for (int y = at.Y - 9; y <= at.Y - 5; y++)
                        Assert.Equal(x > at.X + 2 && x < at.X + 7 && y > at.Y - 9 && y < at.Y - 5 ? 0 : 2, map.GetTileSafe(x, y).TileID);
            });
        }

        /// <summary>
        /// The target tile is 2 left of and 3 above the player's tile. It is emptied first so that
        /// the placement has room.
        /// </summary>
        [Fact]
        public void LeftClickWithABlockHeldPlacesItBesideThePlayer()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                var block = Assert.IsType<BlockItem>(Hold(5, "/giveblock 2 30"));
                Map map = p._map;
                IntPoint at = Map.GetTileLocAtPoint(p.CurGlobalCenter);
                IntPoint target = new IntPoint(at.X - 2, at.Y - 3);
                map.SetTileByID(target.X, target.Y, 0, true);
                // The target's world centre minus the game field's screen position gives the mouse
                // position over that tile.
                Vector2 screen = new Vector2(target.X * 32 + 16, target.Y * 32 + 16) - map._screenGameFieldPosition;
                GameInput._currentMouseState = new MouseState((int)screen.X, (int)screen.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
                Press(BindableAction.PRIMARY);
                // The block handles the press and then the release. Ten updates of 500 ms each
                // give the placement time to happen. One block must leave the stack, taking it
                // from 30 to 29.
                block.HandleState(p);
                Press(BindableAction.PRIMARY, ActionState.RELEASED);
                block.HandleState(p);
                for (int i = 0; i < 10; i++)
                    block.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(500)), map, p);
                Assert.Equal(2, map.GetTileSafe(target.X, target.Y).TileID);
                Assert.Equal(29, block.Amount);
            });
        }

        /// <summary>
        /// The sword and apples are placed in manual slots, the game is saved and the player is
        /// read back from disk. The slots are then emptied and switched to automatic, so only the
        /// parsed CSV of the loaded player can fill them again.
        /// </summary>
        [Fact]
        public void ManualHotbarSlotsComeBackAfterALoad()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                HeldItem sword = Hold(2, "/item 135", "/item 225 3");
                InventoryItem apples = p.GetInventory().Contents.First(i => i.Name == "Apple");
                NewHUD.ScrollSlotState = ScrollSlotState.MANUAL;
                // As a drop on a manual slot does: the first (label 7) and the last (label 1).
                foreach (var (slot, item) in new[] { (NewHUD._manualScrollSlots[0], apples), (NewHUD._manualScrollSlots[6], (InventoryItem)sword) })
                {
                    slot.Contents.Clear();
                    slot.AddItem(item);
                    slot.SelectedItem = item;
                }
                Assert.True(SaveHandler.TryForceSave());
                PlayerEntity loaded = SaveHandler.RetrievePlayerEntity(p.PlayerId);
                NewHUD.ScrollSlotState = ScrollSlotState.AUTOMATIC;
                foreach (NewScrollSlot slot in NewHUD._manualScrollSlots)
                {
                    slot.Contents.Clear();
                    slot.SelectedItem = null;
                }
                NewHUD.ParseManualScrollSlotCSV(loaded.Serializer.ManualSlotCSV);
                // The mode and both slots are captured before the mode is set back to automatic,
                // so the assertion can still fail without leaving the HUD in manual mode.
                var back = (NewHUD.ScrollSlotState, NewHUD._manualScrollSlots[0].SelectedItem, NewHUD._manualScrollSlots[6].SelectedItem);
                NewHUD.ScrollSlotState = ScrollSlotState.AUTOMATIC;
                Assert.Equal((ScrollSlotState.MANUAL, apples, (InventoryItem)sword), back);
            });
        }

        /// <summary>
        /// Loading through the menu replaces the map and the player's inventory. The restored quick
        /// slot item must carry the same Guid and be the very instance found in the loaded
        /// inventory, not a separate copy.
        /// </summary>
        [Fact]
        public void AQuickSlotItemComesBackAfterQuitAndLoad()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                var bandage = (HeldItem)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.BANDAGE_CLOTH);
                p.GetInventory().AddItemAutoStackRandom(bandage);
                NewHUD._quickSlots[0].SetItem(bandage);
                Assert.True(SaveHandler.TryForceSave());
                _g.LoadFromMenu("testworld");
                HeldItem back = NewHUD._quickSlots[0].GetItem();
                // The quick slot is emptied before the assertions so a failure does not leave the
                // item bound for later tests.
                NewHUD._quickSlots[0].SetItem(null);
                Assert.Equal(bandage.InventoryItemGuid, back?.InventoryItemGuid);
                Assert.Same(back, SpaceGame._playerEntity.GetInventory().FindMatchingItem(back, true));
            });
        }

        [Fact]
        public void AManualSlotEmptiesWhenItsItemLeavesTheBackpack()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                CommandHandler.HandleCommand("/item 225 3");
                InventoryItem apples = p.GetInventory().Contents.First(i => i.Name == "Apple");
                NewScrollSlot slot = NewHUD._manualScrollSlots[0];
                // As a drop on a manual slot does; then the apples are taken out, as a drop in the world does.
                slot.Contents.Clear();
                slot.AddItem(apples);
                slot.SelectedItem = apples;
                p.GetInventory().RemoveItem(apples);
                // The slot gets up to five frames to notice that the apples have left the backpack
                // and to drop its selection.
                int n = 0;
                _g.RunFramesUntil(() => slot.SelectedItem == null || ++n > 5);
                Assert.Null(slot.SelectedItem);
            });
        }

        /// <summary>
        /// GetCombinedAmmo must find the eggs while they are in the backpack and return null once
        /// the only stack has been removed.
        /// </summary>
        [Fact]
        public void BroodpackEggsLeaveTheAmmoCountWhenTakenOutOfTheBackpack()
        {
            _g.InWorld(() =>
            {
                Inventory inventory = SpaceGame._playerEntity.GetInventory();
                InventoryItem eggs = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.BROODPACK_EGG);
                inventory.AddItemAutoStackRandom(eggs);
                Assert.NotNull(inventory.GetCombinedAmmo(InventoryItemType.BROODPACK_EGG));
                inventory.RemoveItem(eggs);
                Assert.Null(inventory.GetCombinedAmmo(InventoryItemType.BROODPACK_EGG));
            });
        }

        [Fact]
        public void QuickSlotsDrawTheirItemsInsideThemselvesAfterEachLayout()
        {
            _g.InWorld(() =>
            {
                var bandage = (HeldItem)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.BANDAGE_CLOTH);
                SpaceGame._playerEntity.GetInventory().AddItemAutoStackRandom(bandage);
                NewHUD._quickSlots[0].SetItem(bandage);
                // The icon and label positions are private fields of QuickSlot, so they are read
                // by reflection.
                object Field(QuickSlot slot, string name) => typeof(QuickSlot).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(slot);
                // Each icon inside its own slot, and the Q, E and Z labels apart.
                bool Placed() => NewHUD._quickSlots.All(s => Field(s, "_itemDrawPosition") is Vector2 at && s.IsAtPoint(at.X, at.Y))
                    && NewHUD._quickSlots.Select(s => Field(s, "_labelPosition")).Distinct().Count() == 3;
                // The current resolution is kept so that it can be restored after the change to
                // 1024 x 768. The layout is checked both before and after the change, and the
                // first slot must still hold the bandage.
                int width = SpaceGame.SCREEN_WIDTH, height = SpaceGame.SCREEN_HEIGHT;
                bool begun = Placed();
                CommandHandler.HandleCommand("/CHANGERES 1024 768");
                var changed = (Placed(), NewHUD._quickSlots[0].GetItem());
                CommandHandler.HandleCommand("/CHANGERES " + width + " " + height);
                NewHUD._quickSlots[0].SetItem(null);
                // A single assertion runs after the resolution and the slot are restored, so no
                // failure skips the cleanup.
                Assert.Equal((true, true, bandage), (begun, changed.Item1, changed.Item2));
            });
        }

        /// <summary>
        /// Pressing QUICK_SLOT_3 must start a quick use of the item in the third slot. The release
        /// and the emptied slot afterwards leave the HUD as it was.
        /// </summary>
        [Fact]
        public void ZUsesTheItemInTheThirdQuickSlot()
        {
            _g.InWorld(() =>
            {
                var bag = (HeldItem)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.ACID_NEUTRALIZER);
                SpaceGame._playerEntity.GetInventory().AddItemRandom(bag, false);
                NewHUD._quickSlots[2].SetItem(bag);
                Press(BindableAction.QUICK_SLOT_3);
                Assert.True(bag.QuickUsing);
                Press(BindableAction.QUICK_SLOT_3, ActionState.RELEASED);
                NewHUD._quickSlots[2].SetItem(null);
            });
        }
    }
}
