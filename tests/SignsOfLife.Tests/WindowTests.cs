/*
 * Drives HUD windows through the game's real mouse path and checks the results on containers,
 * equipment, saves and rendered pixels. `Mouse` writes one frame of `MouseState` into
 * `GameInput`'s static fields, then calls its private `UpdateMouseUI` by reflection. Press and
 * release pairs make clicks, and `Drag` chains four frames into a drag. Each test runs inside the
 * fixture's `InWorld`, acts through chat commands, item `Use` or the mouse, and often reads
 * private fields by reflection to find button bounds or scroll offsets. Tests in the "Game"
 * collection share one fixture and xUnit runs them one at a time, so most tests end by hiding
 * windows or removing the items they added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Items.HeldItems.Melee.Shields;
using SignsOfLife.Entities.Items.HeldItems.Xenoid;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.IO;
using SignsOfLife.States;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.UI.Gumps;
using Xunit;

namespace SignsOfLife.Tests
{
    /// <summary>HUD windows and the mouse on them: creative and key-item containers, item popup, equipping.</summary>
    [Collection("Game")]
    public class WindowTests
    {
        /// <summary>
        /// Shared game fixture, injected by xUnit for the "Game" collection; it supplies `InWorld`,
        /// `RunFramesUntil`, `LoadFromMenu` and `Item`.
        /// </summary>
        private readonly GameFixture _g;
        public WindowTests(GameFixture g) { _g = g; }

        /// <summary>One GameInput mouse update with the left button up or down at a screen point.</summary>
        private static void Mouse(int x, int y, bool left)
        {
            // The previous current state becomes the old state first, so `UpdateMouseUI` can
            // compare consecutive calls: button up then down reads as a press, and down then up as
            // a release.
            GameInput._oldMouseState = GameInput._currentMouseState;
            // Only the left button varies; the wheel stays at 0 and the other four buttons stay
            // released.
            GameInput._currentMouseState = new MouseState(x, y, 0, left ? ButtonState.Pressed : ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            // `UpdateMouseUI` is private, so it is invoked by reflection on the active state's
            // input object; the cast throws `InvalidCastException` if the current state is not a
            // `GameState`.
            typeof(GameInput).GetMethod("UpdateMouseUI", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(((GameState)SpaceGame.GetState())._input, new object[] { SpaceGame._playerEntity, SpaceGame._hud, SpaceGame._map });
        }

        /// <summary>
        /// Four frames: hover with the button up at the source, press there, move to the target
        /// still held, release there. Coordinates are truncated to whole pixels.
        /// </summary>
        private static void Drag(Vector2 from, Vector2 to)
        {
            // The hover frame puts an up state in the old slot, so the next frame is seen as a
            // fresh press rather than a held button.
            Mouse((int)from.X, (int)from.Y, false);
            Mouse((int)from.X, (int)from.Y, true);
            Mouse((int)to.X, (int)to.Y, true);
            Mouse((int)to.X, (int)to.Y, false);
        }

        /// <summary>
        /// Screen centre of an item: container origin plus the item's local offset plus half its
        /// size. For example, an item 32 wide at local X 100 in a container at X 0 gives X 116.
        /// </summary>
        private static Vector2 At(Container c, InventoryItem item) =>
            new Vector2(c.X + item.LocalX + item.Width / 2, c.Y + item.LocalY + item.Height / 2);

        /// <summary>The backpack shown in its free (gridless) view, emptied.</summary>
        private static Inventory OpenBag()
        {
            PlayerEntity p = SpaceGame._playerEntity;
            Inventory bag = p.GetInventory();
            // Emptying the bag first lets tests find their item with `Contents.Find` and count
            // contents exactly, as the split test does.
            bag.ClearContentsSafe();
            bag.SetSimple(false);
            bag.Hidden = false;
            // At the screen origin, the bag's local item offsets are also screen offsets, which
            // keeps the drop points in the equip tests clear of it.
            bag.X = 0;
            bag.Y = 0;
            // Marks the player's menu as open, the state the HUD windows are driven in here.
            p.IsMenuOpen = true;
            return bag;
        }

        [Fact]
        public void CreativeCommandOpensTheCreativeContainerAndRcRefreshesIt()
        {
            _g.InWorld(() =>
            {
                // Running `/CREATIVE` and then touching the "Creative" button shows the shelf and
                // puts it in the HUD's element list.
                CommandHandler.HandleCommand("/CREATIVE");
                NewHUD.TouchedHUDButtonHelper("Creative", true);
                CreativeContainer shelf = SpaceGame._creativeContainer;
                Assert.False(shelf.Hidden);
                Assert.Contains(shelf, SpaceGame._hud._UIElements);
                Assert.NotEmpty(shelf.Contents);
                // `/RC` must kill the old shelf and put a different instance in
                // `SpaceGame._creativeContainer`; the test keeps its own reference to check both.
                CommandHandler.HandleCommand("/RC");
                Assert.True(shelf.IsDead);
                Assert.NotSame(shelf, SpaceGame._creativeContainer);
                // These last two calls come after every assertion; they tidy the shared game,
                // taking the dead shelf out of the HUD's list.
                CommandHandler.HandleCommand("/CREATIVE");
                SpaceGame._hud.RemoveUIElement(shelf);
            });
        }

        [Fact]
        public void MnemonicInTheKeyItemPouchIsInAKeyItemPouchContainer()
        {
            _g.InWorld(() =>
            {
                InventoryItem mnemonic = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.ALIEN_MNEMONIC);
                // The item is added through the pouch's container UI, and its `getContainer` must
                // then report a `KeyItemPouchContainer`. It is removed again at the end so later
                // tests start with an empty pouch.
                SpaceGame._playerEntity._keyItemPouch.GetContainerUI().AddItem(mnemonic);
                Assert.IsType<KeyItemPouchContainer>(mnemonic.getContainer());
                mnemonic.getContainer().RemoveItem(mnemonic);
            });
        }

        [Fact]
        public void HoveredItemShowsItsPopupAndAClickPinsItsButtonsThatSplitAStack()
        {
            _g.InWorld(() =>
            {
                Inventory bag = OpenBag();
                // A stack of 10 placed at local 100,100 in the emptied bag, so after the split
                // each half must hold 5.
                InventoryItem seeds = GameFixture.Item("sol.apple_seed", 10);
                seeds.LocalX = 100;
                seeds.LocalY = 100;
                bag.AddItem(seeds);
                Hud hud = SpaceGame._hud;
                SpriteBatch batch = new SpriteBatch(SpaceGame.GetGraphicsDevice());
                Vector2 at = At(bag, seeds);
                // Hover only, with no press; the popup's item is checked after `Draw`, so the
                // hovered item is expected to be set by the draw pass.
                Mouse((int)at.X, (int)at.Y, false);
                hud.Draw(batch);
                Assert.Same(seeds, hud.ItemDetailPopup.Item);
                // A press then a release on the same spot is one click, which must pin the popup
                // (`Clicked`).
                Mouse((int)at.X, (int)at.Y, true);
                Mouse((int)at.X, (int)at.Y, false);
                Assert.True(hud.ItemDetailPopup.Clicked);
                // Drawn again once pinned, so that the button list and its bounds exist before
                // they are read.
                hud.Draw(batch);
                ItemDetailPopup popup = hud.ItemDetailPopup;
                var buttons = new List<string>();
                // `_buttons` and `_buttonBounds` are read as parallel lists: the label's index in
                // one gives the rectangle in the other. If no button's text is "SPLIT", `IndexOf`
                // returns -1 and the indexer throws.
                foreach (object b in (IList)typeof(ItemDetailPopup).GetField("_buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popup))
                    buttons.Add(b.ToString());
                Rectangle split = ((List<Rectangle>)typeof(ItemDetailPopup).GetField("_buttonBounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popup))[buttons.IndexOf("SPLIT")];
                // One click at the centre of the SPLIT bounds must leave two stacks of 5 where
                // there was one of 10.
                Mouse(split.Center.X, split.Center.Y, true);
                Mouse(split.Center.X, split.Center.Y, false);
                Assert.Equal(2, bag.Contents.Count);
                Assert.Equal(5, bag.Contents[0].Amount);
                Assert.Equal(5, bag.Contents[1].Amount);
            });
        }

        [Fact]
        public void HelmetDroppedOnTheEquipWindowIsWornAndDraggedBackComesOff()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Inventory bag = OpenBag();
                // The command is expected to put an iron helmet into the emptied bag; if it does
                // not, `Find` returns null and `At` throws.
                CommandHandler.HandleCommand("/ITEM 364");
                InventoryItem helmet = bag.Contents.Find(i => i.NewInventoryItemType == InventoryItemType.IRON_HELMET);
                var window = SpaceGame._hud._equipWindow;
                window.Hidden = false;
                // Moved to X 600 so that the window does not overlap the bag at the origin. The
                // drop at +10,+10 lands just inside its corner.
                window.X = 600;
                window.Y = 0;
                Drag(At(bag, helmet), new Vector2(window.X + 10, window.Y + 10));
                Assert.Same(helmet, p.Equipment.Helmet);
                // Dragging from the helmet's spot in the equip window to 200,200 must empty the
                // helmet slot and leave the helmet in the bag.
                Drag(At(window, helmet), new Vector2(200, 200));
                Assert.Null(p.Equipment.Helmet);
                Assert.Same(bag, helmet.getContainer());
            });
        }

        [Fact]
        public void ShieldDroppedOnTheEquipWindowIsWornAndDraggedBackComesOff()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Inventory bag = OpenBag();
                // Same flow as the helmet test, but the item is found by type (`Shield`) rather
                // than by item type.
                CommandHandler.HandleCommand("/ITEM 673");
                InventoryItem shield = bag.Contents.Find(i => i is Shield);
                var window = SpaceGame._hud._equipWindow;
                window.Hidden = false;
                window.X = 600;
                window.Y = 0;
                Drag(At(bag, shield), new Vector2(window.X + 10, window.Y + 10));
                Assert.Same(shield, p.Equipment.Shield);
                Drag(At(window, shield), new Vector2(200, 200));
                Assert.Null(p.Equipment.Shield);
                Assert.Same(bag, shield.getContainer());
                // Both windows are hidden again for the tests that follow.
                bag.Hidden = window.Hidden = true;
            });
        }
        /// <summary>A dresser set down beside the player and right-clicked in the world, the menu closed.</summary>
        private Container RightClickDresser()
        {
            PlayerEntity p = SpaceGame._playerEntity;
            var dresser = (ContainerItem)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.TECH_DRESSER);
            // Placed 20 to the right of the player's centre. The Y value lines its bottom up with
            // the player's: player Y 100 and height 48 with a dresser 32 high gives Y 116, so both
            // bottoms are at 148.
            dresser.X = p.CurGlobalCenter.X + 20;
            dresser.Y = p.Y + p.Height - dresser.Height;
            SpaceGame._map.ManagedAddItem(dresser);
            int frames = 0;
            // The counter passes 2 on its third check, which gives the map a few frames to take in
            // the dresser before it is used.
            _g.RunFramesUntil(() => ++frames > 2);
            // One button-up frame at a fixed point before the use, so the mouse state is released
            // going in.
            Mouse(640, 600, false);
            ((GameState)SpaceGame.GetState())._input.UseAtPoint(p, dresser.CurGlobalCenter);
            // Returns the dresser's container window rather than the item, for the callers to
            // assert on.
            return dresser.GetContainerUI();
        }

        [Fact]
        public void RightClickedDresserShowsItsWindowAtOnceAndItsCloseButtonClosesIt()
        {
            _g.InWorld(() =>
            {
                Container window = RightClickDresser();
                Assert.True(SpaceGame._playerEntity.IsMenuOpen);
                // Opened by a world use, the window is expected in the HUD's temporary element
                // list.
                Assert.Contains(window, SpaceGame._hud._tempUIElements);
                // The full view is forced so that `CloseButtonCenter` applies. The click point is
                // the window origin plus that centre, less 8 on each axis: a window at 300,200
                // with a centre of 250,10 is clicked at 542,202.
                window.IsSimple = false;
                Vector2 x = new Vector2(window.X, window.Y) + window.CloseButtonCenter - new Vector2(8, 8);
                Mouse((int)x.X, (int)x.Y, true);
                Mouse((int)x.X, (int)x.Y, false);
                // After the click the window must not be in `_UIElements`. Taking the dresser out
                // of the world afterwards removes the item this test placed.
                Assert.DoesNotContain(window, SpaceGame._hud._UIElements);
                SpaceGame._map.RemoveItemFromWorld(window.GetPhysicalItem());
            });
        }

        [Fact]
        public void FirstCreativePressAfterRcShowsTheNewShelf()
        {
            _g.InWorld(() =>
            {
                // Unlike the first creative test, `/RC` comes before any shelf is shown, and the
                // button is touched with `false`. A single press must still show the new shelf.
                CommandHandler.HandleCommand("/RC");
                SpaceGame._playerEntity.IsMenuOpen = true;
                NewHUD.TouchedHUDButtonHelper("Creative", false);
                CreativeContainer shelf = SpaceGame._creativeContainer;
                Assert.False(shelf.Hidden);
                Assert.Contains(shelf, SpaceGame._hud._UIElements);
                shelf.Hidden = true;
            });
        }

        [Fact]
        public void CapsuleDroppedOnTheArtifactsSlotIsBoundByItsBindButton()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Inventory bag = OpenBag();
                // A new mnemonic in the key-item pouch, holding one fireball spell whose three
                // symbols are later dialled in.
                var mnemonic = (AlienMnemonic)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.ALIEN_MNEMONIC);
                p._keyItemPouch.GetContainerUI().AddItem(mnemonic);
                Spell fireball = Spell.GetNewSpellBySpellType(SpellType.FIREBALL);
                mnemonic.AddSpell(fireball);
                CommandHandler.HandleCommand("/ITEM 702");
                InventoryItem capsule = bag.Contents.Find(i => i is XenoidCapsule);
                // Touching "Artifact" opens the mnemonic's window, which the next line reads back
                // as a `GUMP_XeniteArtifact`.
                NewHUD.TouchedHUDButtonHelper("Artifact", false);
                var gump = (GUMP_XeniteArtifact)mnemonic.GetContainerUI();
                gump.X = 480;
                gump.Y = 0;
                // The drop point is fixed at 505,265 from the gump's origin, set to 480,0 just
                // above; the capsule must then belong to the gump itself.
                Drag(At(bag, capsule), new Vector2(gump.X + 505, gump.Y + 265));
                Assert.Same(gump, capsule.getContainer());
                // Setting the three dials to the fireball's element, action and target symbols is
                // the precondition for the bind.
                gump._elementDial.SetDestSelectedSymbol(fireball.XeniteSymbolElement);
                gump._actionDial.SetDestSelectedSymbol(fireball.XeniteSymbolAction);
                gump._targetDial.SetDestSelectedSymbol(fireball.XeniteSymbolTarget);
                // Up, down, up at 494,316 from the origin, with `gump.Update` after each frame so
                // the gump sees hover, press and release in turn.
                foreach (bool down in new[] { false, true, false })
                {
                    Mouse((int)gump.X + 494, (int)gump.Y + 316, down);
                    gump.Update(new GameTime(), SpaceGame._hud);
                }
                Assert.Equal(SpellType.FIREBALL, ((XenoidCapsule)capsule).GetBoundSpell().SpellType);
                // The capsule, the mnemonic and the temporary windows are all removed, so the
                // pouch and HUD are left as before.
                gump.RemoveItem(capsule);
                mnemonic.getContainer().RemoveItem(mnemonic);
                SpaceGame._hud.RemoveAllTempUIElements();
            });
        }

        [Fact]
        public void LeatherBackpackFromTheItemCommandIsWornOnRightClick()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Inventory bag = OpenBag();
                CommandHandler.HandleCommand("/ITEM 51");
                var pack = (ArmorItem)bag.Contents.Find(i => i.NewInventoryItemType == InventoryItemType.BACKPACK);
                // Using the pack from the bag must put it in the back slot. The second `Use` runs
                // after the assertion and is not checked.
                pack.Use(p, SpaceGame._hud, SpaceGame._map);
                Assert.Same(pack, p.Equipment.Back);
                pack.Use(p, SpaceGame._hud, SpaceGame._map);
                bag.Hidden = true;
            });
        }

        [Fact]
        public void LeatherBackpackWornInPlaceOfTheGliderIsSavedAndTheGliderPutsItInTheBag()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Inventory bag = OpenBag();
                CommandHandler.HandleCommand("/ITEM 50");
                CommandHandler.HandleCommand("/ITEM 51");
                var glider = (ArmorItem)bag.Contents.Find(i => i.NewInventoryItemType == InventoryItemType.BACKGLIDER);
                var pack = (ArmorItem)bag.Contents.Find(i => i.NewInventoryItemType == InventoryItemType.BACKPACK);
                // The glider is worn first, then the pack takes its place in the back slot.
                glider.Use(p, SpaceGame._hud, SpaceGame._map);
                pack.Use(p, SpaceGame._hud, SpaceGame._map);
                Assert.Same(pack, p.Equipment.Back);
                Assert.True(SaveHandler.TryForceSave());
                // The saved player is read back by id; with `?.` an empty back slot gives null and
                // fails the comparison instead of throwing.
                Assert.Equal(InventoryItemType.BACKPACK, SaveHandler.RetrievePlayerEntity(p.PlayerId).Equipment.Back?.NewInventoryItemType);
                // Wearing the glider again must swap it in and send the pack back to the bag. The
                // last two lines take the glider out of the equip window and hide the bag.
                glider.Use(p, SpaceGame._hud, SpaceGame._map);
                Assert.Same(glider, p.Equipment.Back);
                Assert.Same(bag, pack.getContainer());
                SpaceGame._hud._equipWindow.RemoveItem(glider);
                bag.Hidden = true;
            });
        }

        [Fact]
        public void GliderWornWhenSavedIsInTheEquipWindowAfterLoad()
        {
            _g.InWorld(() =>
            {
                PlayerEntity p = SpaceGame._playerEntity;
                Inventory bag = OpenBag();
                CommandHandler.HandleCommand("/ITEM 50");
                var glider = (ArmorItem)bag.Contents.Find(i => i.NewInventoryItemType == InventoryItemType.BACKGLIDER);
                glider.Use(p, SpaceGame._hud, SpaceGame._map);
                Assert.True(SaveHandler.TryForceSave());
                // After the load, the player is read again from `SpaceGame`, so the checks apply
                // to the player the load set up.
                _g.LoadFromMenu("testworld");
                InventoryItem worn = SpaceGame._playerEntity.Equipment.Back;
                // The holder is taken before `RemoveItem` moves the glider out of the window. That
                // removal comes before the assertions, so it still runs if one of them fails.
                Container holder = worn?.getContainer();
                SpaceGame._hud._equipWindow.RemoveItem(worn);
                Assert.Equal(InventoryItemType.BACKGLIDER, worn?.NewInventoryItemType);
                Assert.Same(SpaceGame._hud._equipWindow, holder);
            });
        }

        [Fact]
        public void MapWindowGridIsClippedToTheMapArea()
        {
            _g.InWorld(() =>
            {
                GraphicsDevice device = SpaceGame.GetGraphicsDevice();
                var map = new GUMP_Map(0, 0);
                map.Update(new GameTime(), SpaceGame._hud);
                // The map is drawn off screen into a 512×350 target. The screen's scissor
                // rectangle is saved, the target's bounds are used while drawing, and both the
                // target and the scissor are restored afterwards.
                var target = new RenderTarget2D(device, 512, 350);
                Rectangle screenScissor = device.ScissorRectangle;
                device.SetRenderTarget(target);
                device.Clear(Color.Transparent);
                device.ScissorRectangle = target.Bounds;
                map.Draw(new SpriteBatch(device), null, false);
                device.SetRenderTarget(null);
                device.ScissorRectangle = screenScissor;
                // The grid is 300 high, the map area 286 from Y 56: below it only the panel shows.
                var drawn = new Color[512];
                var panel = new Color[512];
                // Row 346 is compared: the map area ends at 56 + 286 = 342, so this row lies below
                // it, yet still inside the 350-high target. The texture must be at least 512 wide
                // and 347 high for the same read to succeed.
                target.GetData(0, new Rectangle(0, 346, 512, 1), drawn, 0, 512);
                ContentHandler.GetTexture("Sprites/Gumps/largemap_placeholder").GetData(0, new Rectangle(0, 346, 512, 1), panel, 0, 512);
                Assert.Equal(panel, drawn);
                target.Dispose();
            });
        }

        [Fact]
        public void SpellListTallerThanItsParentsClipShowsItsTopRows()
        {
            _g.InWorld(() =>
            {
                GraphicsDevice device = SpaceGame.GetGraphicsDevice();
                // A list 100 high, twice the 50-pixel clip that is set below.
                SpellPanelBox list = FireballList(100, out _);
                var target = new RenderTarget2D(device, 200, 200);
                Rectangle screenScissor = device.ScissorRectangle;
                device.SetRenderTarget(target);
                device.Clear(Color.Transparent);
                // The parent clips at Y 50, halfway down the list.
                device.ScissorRectangle = new Rectangle(0, 0, 200, 50);
                list.Draw(new SpriteBatch(device), Vector2.Zero);
                device.SetRenderTarget(null);
                device.ScissorRectangle = screenScissor;
                // The target was cleared to transparent, so any pixel with alpha above 0 in the
                // top 150×50 was drawn by the list.
                var top = new Color[150 * 50];
                target.GetData(0, new Rectangle(0, 0, 150, 50), top, 0, top.Length);
                Assert.Contains(top, c => c.A > 0);
                target.Dispose();
            });
        }

        [Fact]
        public void ScrollArrowsClickedOnceMoveTheTextTheirWay()
        {
            _g.InWorld(() =>
            {
                // Text area 200×40, up arrow at 210,0, down arrow at 210,60 (both 20×20), and a
                // track from Y 20 with its thumb. Clicking 220,70 hits the centre of the down
                // arrow, and the helper's Y of 10 hits the centre of the up arrow.
                var box = new TextBox(new Rectangle(0, 0, 200, 40), new Rectangle(210, 0, 20, 20), new Rectangle(210, 60, 20, 20),
                    new Rectangle(210, 20, 20, 40), new Rectangle(210, 20, 20, 20), false);
                for (int i = 0; i < 10; i++)
                    box.AddChatLine("line " + i);
                // One update is run before any press, with the ten lines added above.
                box.Update(new GameTime(), 0, 0);
                DownThenUp(box, box.Pressed, 220, 70);

                // The settings menu's list of rows has the same two arrows.
                var rows = new PanelBox(new Rectangle(0, 0, 200, 100), new Rectangle(210, 0, 20, 20), new Rectangle(210, 100, 20, 20),
                    new Rectangle(210, 20, 20, 80), new Rectangle(210, 20, 20, 20)) { PanelWidth = 190, PanelHeight = 40 };
                for (int i = 0; i < 5; i++)
                    rows.AddPanel(ContentHandler.SpriteFont, "row " + i, new SignsOfLife.UI.Menus.OptionBox(Vector2.Zero, 95, 40, "row " + i));
                rows.Update(new GameTime(), 0, 0, Vector2.Zero);
                DownThenUp(rows, rows.Pressed, 220, 110);

                // So has a spell list.
                SpellPanelBox list = FireballList(60, out GUMP_XeniteArtifact gump);
                // Height 60 puts the down arrow at 160,60, centre 170,70, and the up arrow's
                // centre at 170,10.
                list.Update(new GameTime(), 0, 0, gump);
                DownThenUp(list, list.Pressed, 170, 70);
            });
        }

        /// <summary>A click on the down arrow moves the content up 5; one on the up arrow brings it back.</summary>
        private static void DownThenUp(object box, System.Action<float, float> pressed, float arrowX, float downArrowY)
        {
            // `GetField` searches the runtime type with these flags, so a private field declared
            // only on a base class would not be found and `offset` would be null. Unboxing with
            // `(float)` requires the field to be exactly `float`.
            FieldInfo offset = box.GetType().GetField("_startTextTopPosY", BindingFlags.NonPublic | BindingFlags.Instance);
            // The press callbacks take a screen point: the down arrow's centre first, then Y 10 on
            // the same X for the up arrow.
            pressed(arrowX, downArrowY);
            Assert.Equal(-5f, (float)offset.GetValue(box));
            pressed(arrowX, 10);
            Assert.Equal(0f, (float)offset.GetValue(box));
        }

        /// <summary>A 150 wide spell list of the given height holding five fireballs, as an alien mnemonic's window shows it.</summary>
        private static SpellPanelBox FireballList(int height, out GUMP_XeniteArtifact gump)
        {
            // A fresh mnemonic is created only for its window, which each panel is built with; the
            // mnemonic is not put in any pouch.
            var mnemonic = (AlienMnemonic)InventoryItemHandler.GetNewItemByItemType(InventoryItemType.ALIEN_MNEMONIC);
            gump = (GUMP_XeniteArtifact)mnemonic.GetContainerUI();
            // Arrows sit at X 160, just right of the 150-wide list. The down arrow is at Y
            // `height` and the track runs from Y 20 for `height - 20`: height 100 gives a down
            // arrow at 160,100 and a track 80 high.
            var list = new SpellPanelBox(new Rectangle(0, 0, 150, height), new Rectangle(160, 0, 20, 20), new Rectangle(160, height, 20, 20),
                new Rectangle(160, 20, 20, height - 20), new Rectangle(160, 20, 20, 20));
            for (int i = 0; i < 5; i++)
                list.AddPanel(Spell.GetNewSpellBySpellType(SpellType.FIREBALL), gump);
            return list;
        }

        [Fact]
        public void HoloGridDriftsAtItsSpeedOnBothAxesWhateverItsLineCount()
        {
            // 100 wide and 40 high at a spacing of 16: six lines across, two down.
            var grid = new HoloGridSquare(0, 0, 100, 40, 16, 10, 0.1f, 1);
            // Zero total time and 100 ms elapsed, so one update covers exactly 100 ms.
            grid.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100)));
            // Precision 3 compares to three decimal places. Equal offsets on an axis with six
            // lines and one with two show the drift does not depend on line count.
            Assert.Equal(1f, (float)typeof(HoloGridSquare).GetField("_offsetX", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid), 3);
            Assert.Equal(1f, (float)typeof(HoloGridSquare).GetField("_offsetY", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid), 3);
        }
    }
}
