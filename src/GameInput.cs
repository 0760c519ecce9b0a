/*
 * Turns keyboard and mouse state into game behaviour once per frame. Update first advances the
 * static current and old device states. Unless the game menu is open, it then handles chat typing,
 * pointer work over the HUD (clicks, window dragging, item grabbing and dropping), prefab
 * placement or item targeting, and finally sends bound actions through KeyBindingsHandler. Grab,
 * placement and targeting state is static, so calls such as ItemTarget, StartPlacingPrefab and
 * toggleMenu change what the next Update does. Press and release detection compares the current
 * state with the old one, so a second UpdateStates in the same frame makes the two equal and hides
 * that frame's edges.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Audio;
using SignsOfLife.Camera;
using SignsOfLife.Dialogue;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Accessories;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Items.HeldItems.Melee.Shields;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;

namespace SignsOfLife
{
    /// <summary>
    /// Reads keyboard and mouse each frame. The static members hold this frame's input state for
    /// the whole game; the instance, owned by GameState, turns it into bound actions, chat typing,
    /// UI clicks, item dragging, item targeting and prefab placement.
    /// </summary>
    internal class GameInput
    {
        /// <summary>
        /// Only ITEM makes a targeting click do anything beyond recording what was hit; every
        /// non-NULL value turns on the target cursor and blocks mouse actions.
        /// </summary>
        public enum TargetType
        {
            NULL,
            ITEM,
            SUB,
            TOOL_TARGET
        }

        /// <summary>
        /// Current and old device states. Each press or release test in this class compares this
        /// pair, so they must advance once per frame.
        /// </summary>
        public static MouseState _currentMouseState;
        public static MouseState _oldMouseState;
        public static KeyboardState _currentKeyboardState;
        public static KeyboardState _oldKeyboardState;

        public static bool goodLighting = true;
        public static bool DebugOpen = false;
        public static ControlState ControlState = ControlState.MOUSE_AND_KEYBOARD;
        /// <summary>
        /// MovedAimRecently is not read or written anywhere in this class.
        /// </summary>
        public static int MovedAimRecently = 0;
        public static bool _hackyReturnValue = false;
        public static InputState _inputState = InputState.NORMAL;

        /// <summary>
        /// Offset of the cursor inside the grabbed item when it was picked up. Adding it back keeps
        /// the item from jumping: grabbed at local (50,30) on an item at (40,20), the offset is
        /// (10,10).
        /// </summary>
        public static Vector2 _originLocalGrabPosition = Vector2.Zero;
        public static Container _selectedContainer;
        private static InventoryItem _grabbedItem;
        private static Container _grabbedItemContainer;
        /// <summary>
        /// Where the grabbed item sat in its container. ReturnGrabbedItem restores it, and every
        /// drop path calls ReturnGrabbedItem first.
        /// </summary>
        private static Vector2 _grabbedItemStartLocal;

        private static StaticPrefab _placingPrefab;
        private static TargetType _targetType = TargetType.NULL;
        private static InventoryItem _targetingItem;
        public static InventoryItem _lastTargetedItem;
        public static StaticPrefab _lastTargetedPrefab;

        /// <summary>
        /// Zoom moves one unit per second while held, so going from MIN_ZOOM to MAX_ZOOM takes 1.5
        /// seconds.
        /// </summary>
        private const float ZOOM_SPEED_PER_SECOND = 1f;
        private const float MIN_ZOOM = 0.5f;
        private const float MAX_ZOOM = 2f;

        private UIElement _draggingElement;
        private Vector2 _draggingOffset;
        private UIElement _pressedElement;
        private bool _mouseOverUI;
        private bool _wasInGameMenuOpen;
        private bool _wasTyping;
        /// <summary>
        /// Actions whose mouse press began over the UI or during placement or targeting. They stay
        /// muted until their binding is released, so releasing the button over the world sends no
        /// stray RELEASED.
        /// </summary>
        private System.Collections.Generic.HashSet<BindableAction> _blockedActions = new System.Collections.Generic.HashSet<BindableAction>();

        public GameInput()
        {
            // EventInput holds this handler through its event, so Dispose must be called or this
            // instance keeps receiving characters and stays alive.
            EventInput.CharEntered += CharEntered;
        }

        public void Dispose()
        {
            EventInput.CharEntered -= CharEntered;
        }

        /// <summary>
        /// Copies this frame's device states over last frame's; states other than GameState call it
        /// too so the mouse fields are current everywhere.
        /// </summary>
        public static void UpdateStates()
        {
            _oldMouseState = _currentMouseState;
            _oldKeyboardState = _currentKeyboardState;
            _currentMouseState = Mouse.GetState();
            _currentKeyboardState = Keyboard.GetState();

            // Only mouse movement switches the control state here; key presses do not change it.
            if (_currentMouseState.X != _oldMouseState.X || _currentMouseState.Y != _oldMouseState.Y)
            {
                ControlState = ControlState.MOUSE_AND_KEYBOARD;
            }
        }

        public static bool KeyPressed(Keys key)
        {
            // Unbound keys are stored as Keys.None, and this guard keeps them from ever reading as
            // pressed.
            return key != Keys.None && _currentKeyboardState.IsKeyDown(key) && !_oldKeyboardState.IsKeyDown(key);
        }

        public static bool LeftPressed()
        {
            // True only on the first frame the button is down. Holding it across frames gives
            // false from then on.
            return _currentMouseState.LeftButton == ButtonState.Pressed && _oldMouseState.LeftButton == ButtonState.Released;
        }

        public static bool LeftReleased()
        {
            return _currentMouseState.LeftButton == ButtonState.Released && _oldMouseState.LeftButton == ButtonState.Pressed;
        }

        public static Vector2 GetGlobalMousePosition()
        {
            Vector2 screen = new Vector2(_currentMouseState.X, _currentMouseState.Y);
            Camera2D camera = SpaceGame.GetCamera();
            // Without a camera, the screen position is returned unchanged.
            return camera != null ? camera.ScreenToWorld(screen) : screen;
        }

        public static InventoryItem GetGrabbedItem()
        {
            return _grabbedItem;
        }

        public static Container GetGrabbedItemContainer()
        {
            return _grabbedItemContainer;
        }

        public static void SetTargetType(TargetType targetType)
        {
            _targetType = targetType;
            // SetTargetType always clears the targeting item, so ItemTarget has to set its item
            // after calling it.
            _targetingItem = null;
            SpaceGame.SetCursor(targetType == TargetType.NULL ? CursorType.DEFAULT : CursorType.TARGET);
        }

        /// <summary>
        /// The next click on a world item or prefab drops this item onto it.
        /// </summary>
        public static void ItemTarget(InventoryItem item)
        {
            SetTargetType(TargetType.ITEM);
            _targetingItem = item;
        }

        public static StaticPrefab GetPlacingPrefab()
        {
            return _placingPrefab;
        }

        public static void StartPlacingPrefab(StaticPrefab prefab)
        {
            _placingPrefab = prefab;
            _inputState = InputState.PLACING_PREFAB;
            // An open menu is closed first, which also puts back a grabbed item and hides the
            // backpack before placement begins.
            if (SpaceGame._playerEntity != null && SpaceGame._playerEntity.IsMenuOpen)
            {
                toggleMenu(SpaceGame._playerEntity);
            }
        }

        public static void StopPlacingPrefab()
        {
            _placingPrefab = null;
            _inputState = InputState.NORMAL;
        }

        /// <summary>
        /// Opens or closes the menu mode. Closing puts a dragged item back and hides the backpack
        /// and the windows that only show in menu mode.
        /// </summary>
        public static void toggleMenu(PlayerEntity playerEntity)
        {
            if (playerEntity == null)
            {
                return;
            }
            playerEntity.IsMenuOpen = !playerEntity.IsMenuOpen;
            if (!playerEntity.IsMenuOpen)
            {
                ReturnGrabbedItem();
                _selectedContainer = null;
                if (playerEntity.GetInventory() != null)
                {
                    playerEntity.GetInventory().Hidden = true;
                }
            }
            AudioHandler.PlaySoundFX(playerEntity.IsMenuOpen ? "soft_container_open" : "soft_container_close");
        }

        /// <summary>
        /// Selects the hotbar slot labelled index + 1; the slot lists run from label 7 down to 1.
        /// </summary>
        public static void SelectScrollSlot(int index)
        {
            var slots = NewHUD.ScrollSlotState == ScrollSlotState.AUTOMATIC ? NewHUD._newScrollSlots : NewHUD._manualScrollSlots;
            // The lists run from label 7 down to 1. With 7 slots, index 0 (label 1) maps to 6 and
            // index 6 maps to 0. With 5 slots, index 6 maps to -2 and is ignored.
            index = slots.Count - 1 - index;
            if (index >= 0 && index < slots.Count)
            {
                NewHUD.SelectSlot(index);
            }
        }

        /// <summary>
        /// Moves the selection one slot along the hotbar, wrapping at the ends.
        /// </summary>
        public static void ScrollSlots(int direction)
        {
            var slots = NewHUD.ScrollSlotState == ScrollSlotState.AUTOMATIC ? NewHUD._newScrollSlots : NewHUD._manualScrollSlots;
            if (slots.Count == 0)
            {
                return;
            }
            int index = slots.IndexOf(NewHUD._selectedSlot);
            // C# % can return a negative value, so Count is added before the second %. With 5
            // slots, index 0 and direction -1 give ((-1 % 5) + 5) % 5 = 4. A selection that is not
            // in the list starts at 0 whatever the direction.
            index = ((index < 0 ? 0 : index + direction) % slots.Count + slots.Count) % slots.Count;
            NewHUD.SelectSlot(slots[index]);
        }

        public static void AdjustZoom(GameTime gameTime, int direction)
        {
            Camera2D camera = SpaceGame.GetCamera();
            if (camera == null)
            {
                return;
            }
            // Scaling by elapsed seconds makes the speed independent of frame rate. At 60 fps one
            // frame adds about 0.0167, and the result is clamped to 0.5–2.
            float zoom = camera.Zoom + direction * ZOOM_SPEED_PER_SECOND * (float)gameTime.ElapsedGameTime.TotalSeconds;
            camera.Zoom = MathHelper.Clamp(zoom, MIN_ZOOM, MAX_ZOOM);
        }

        private static void ReturnGrabbedItem()
        {
            // Positions are restored through the int casts; the grab state is cleared even when
            // nothing is held.
            if (_grabbedItem != null)
            {
                _grabbedItem.LocalX = (int)_grabbedItemStartLocal.X;
                _grabbedItem.LocalY = (int)_grabbedItemStartLocal.Y;
            }
            _grabbedItem = null;
            _grabbedItemContainer = null;
        }

        public void OpenChat()
        {
            Hud hud = SpaceGame._hud;
            // The line is reset only when chat opens, so a second OpenChat keeps text already
            // typed.
            if (hud != null && !hud.TakingChatInput)
            {
                hud.TakingChatInput = true;
                hud.CurrentChatLine = "";
            }
        }

        private void CharEntered(object sender, TextInputEventArgs e)
        {
            Hud hud = SpaceGame._hud;
            // Control characters such as backspace and enter are dropped here; UpdateChat handles
            // those through key presses instead.
            if (hud == null || !hud.TakingChatInput || char.IsControl(e.Character))
            {
                return;
            }
            hud.CurrentChatLine += e.Character;
            hud.TypedKey(e.Key);
        }

        /// <summary>
        /// Enter sends the line: one starting with '/' is a command, anything else is said by the
        /// player. Escape drops it.
        /// </summary>
        private void UpdateChat(PlayerEntity player, Hud hud)
        {
            // KeyPressed fires only on the frame the key goes down, so holding Back deletes one
            // character and does not repeat.
            if (KeyPressed(Keys.Back) && hud.CurrentChatLine.Length > 0)
            {
                hud.CurrentChatLine = hud.CurrentChatLine.Substring(0, hud.CurrentChatLine.Length - 1);
                hud.TypedKey(Keys.Back);
            }
            else if (KeyPressed(Keys.Escape))
            {
                hud.TakingChatInput = false;
                hud.CurrentChatLine = "";
            }
            else if (KeyPressed(Keys.Enter))
            {
                // Trimming comes first, so a line of spaces becomes empty and is sent nowhere, and
                // " /cmd" still counts as a command.
                string line = hud.CurrentChatLine.Trim();
                hud.TakingChatInput = false;
                hud.CurrentChatLine = "";
                if (line.StartsWith("/"))
                {
                    CommandHandler.HandleCommand(line);
                }
                else if (line.Length > 0)
                {
                    player.AddChatLine(line);
                    hud.AddChatLine(player.Name + ": " + line);
                }
            }
        }

        public void Escape(PlayerEntity player, Hud hud)
        {
            // Escape undoes the innermost mode first: placement, then targeting, then menu mode,
            // and only then the in-game menu.
            if (_inputState == InputState.PLACING_PREFAB)
            {
                StopPlacingPrefab();
            }
            else if (_targetType != TargetType.NULL)
            {
                SetTargetType(TargetType.NULL);
            }
            else if (player.IsMenuOpen)
            {
                hud.RemoveAllTempUIElements();
                toggleMenu(player);
            }
            else
            {
                SpaceGame._inGameMenuOpen = !SpaceGame._inGameMenuOpen;
            }
        }

        /// <summary>
        /// Right click in the world: the item in reach is used, otherwise the prefab under the
        /// cursor is right-clicked.
        /// </summary>
        public void UseAtPoint(PlayerEntity player, Vector2 globalPoint)
        {
            if (_mouseOverUI || player._map == null)
            {
                return;
            }
            // The cursor must be within GrabRange of the player's centre. Farther clicks do
            // nothing, even on an item.
            if (!GeomUtils.isWithin(player.CurGlobalCenter.X, player.CurGlobalCenter.Y, globalPoint.X, globalPoint.Y, player.GrabRange))
            {
                return;
            }
            // An item under the point takes precedence over a prefab, and only one of them is
            // acted on.
            InventoryItem item = player._map.getInventoryItemAtPoint(globalPoint);
            if (item != null)
            {
                item.Use(player);
                item.RightClicked(globalPoint);
                return;
            }
            StaticPrefab prefab = player._map.GetStaticPrefabAtPoint(globalPoint.X, globalPoint.Y, StaticPrefabType.NULL);
            if (prefab != null)
            {
                prefab.RightClicked(globalPoint.X, globalPoint.Y);
            }
        }

        public void RotatePlacingPrefab(bool flip)
        {
            if (_placingPrefab == null)
            {
                return;
            }
            if (flip)
            {
                if (_placingPrefab.CanFlip) _placingPrefab.Flip();
            }
            else
            {
                _placingPrefab.Rotate();
            }
        }

        /// <summary>
        /// The prefab follows the cursor snapped to tiles; a left click places it on the map.
        /// </summary>
        private void UpdatePlacingPrefab(PlayerEntity player, Map map)
        {
            Vector2 mouse = GetGlobalMousePosition();
            // Tiles are 32 pixels, and subtracting half the size in tiles centres the prefab on
            // the cursor. Mouse x 100 gives floor(3.125) = 3; a width of 3 subtracts 1, so X = 64.
            // Floor keeps negative positions correct: -10 gives tile -1.
            int tileX = (int)Math.Floor(mouse.X / 32f) - _placingPrefab.TileWidth / 2;
            int tileY = (int)Math.Floor(mouse.Y / 32f) - _placingPrefab.TileHeight / 2;
            _placingPrefab.X = tileX * 32;
            _placingPrefab.Y = tileY * 32;
            if (LeftPressed() && !_mouseOverUI)
            {
                // A click where the prefab does not fit does nothing, and placement continues.
                if (map.CanStaticPrefabFit(_placingPrefab, tileX, tileY))
                {
                    map.AddStaticPrefab(_placingPrefab, new IntPoint(tileX, tileY));
                    AudioHandler.PlaySoundFX("ui_click");
                    StopPlacingPrefab();
                }
            }
            else if (_currentMouseState.RightButton == ButtonState.Pressed && _oldMouseState.RightButton == ButtonState.Released)
            {
                StopPlacingPrefab();
            }
        }

        private void UpdateTargeting(Map map)
        {
            // Only a fresh left click outside the UI resolves targeting.
            if (!LeftPressed() || _mouseOverUI)
            {
                return;
            }
            Vector2 mouse = GetGlobalMousePosition();
            InventoryItem item = map.getInventoryItemAtPoint(mouse);
            // A prefab is looked up only when no item is at the point, so an item over a prefab
            // shadows it.
            StaticPrefab prefab = item == null ? map.GetStaticPrefabAtPoint(mouse.X, mouse.Y, StaticPrefabType.NULL) : null;
            _lastTargetedItem = item;
            _lastTargetedPrefab = prefab;
            if (_targetType == TargetType.ITEM && _targetingItem != null)
            {
                // The targeting item cannot be dropped onto itself.
                if (item != null && item != _targetingItem)
                {
                    item.ItemDroppedOnMe(_targetingItem);
                }
                else if (prefab != null)
                {
                    prefab.ItemDroppedOnMe(_targetingItem, mouse);
                }
            }
            // Any resolved click ends targeting, even when nothing was hit or the type was not
            // ITEM.
            SetTargetType(TargetType.NULL);
        }

        /// <summary>
        /// The topmost item of the container under a point local to the container.
        /// </summary>
        private static InventoryItem GetItemAt(Container container, float localX, float localY)
        {
            // Scanning from the end returns the item latest in Contents when items overlap. Bounds
            // are half-open: LocalX 10 with Width 20 covers 10 to 29.
            for (int i = container.Contents.Count - 1; i >= 0; i--)
            {
                InventoryItem item = container.Contents[i];
                if (localX >= item.LocalX && localX < item.LocalX + item.Width && localY >= item.LocalY && localY < item.LocalY + item.Height)
                {
                    return item;
                }
            }
            return null;
        }

        private void GrabItem(Container container, float localX, float localY)
        {
            InventoryItem item = GetItemAt(container, localX, localY);
            // Items the container refuses to give up are not grabbed, and UpdateMouseUI then sends
            // the press to the element itself.
            if (item != null && container.CanPickUp(item))
            {
                _grabbedItem = item;
                _grabbedItemContainer = container;
                _grabbedItemStartLocal = new Vector2(item.LocalX, item.LocalY);
                _originLocalGrabPosition = new Vector2(localX - item.LocalX, localY - item.LocalY);
                _selectedContainer = container;
                container.GrabbedItem(item);
            }
        }

        /// <summary>
        /// Drops the dragged item where the mouse is: into a container window, onto a world item or
        /// prefab that takes it, or into the world within grab range and sight.
        /// </summary>
        private void DropGrabbedItem(PlayerEntity player, Hud hud, Map map)
        {
            InventoryItem item = _grabbedItem;
            Container from = _grabbedItemContainer;
            int mx = _currentMouseState.X;
            int my = _currentMouseState.Y;
            UIElement target = hud.getUIElementAtPoint(mx, my);
            Container to = target as Container;
            // The drop position is relative to the target container, minus the grab offset, so the
            // item lands under the cursor where it was held.
            int localX = (int)(mx - (to != null ? to.X : 0) - _originLocalGrabPosition.X);
            int localY = (int)(my - (to != null ? to.Y : 0) - _originLocalGrabPosition.Y);

            if (to != null)
            {
                if (!to.CanDropAt(item, mx, my))
                {
                    ReturnGrabbedItem();
                    return;
                }
                // ReturnGrabbedItem has already put the item back at its start. An unchanged
                // position therefore means the press and release hit the same spot, and the drop
                // counts as a click that opens the detail popup.
                if (to == from)
                {
                    ReturnGrabbedItem();
                    if (localX == item.LocalX && localY == item.LocalY)
                    {
                        hud.ItemDetailPopup.Item = item;
                        hud.ItemDetailPopup.Clicked = true;
                        return;
                    }
                    to.moveItem(item, localX, localY, true);
                }
                else if (to == hud.getEquipWindow() && item is ArmorItem)
                {
                    // Armor dropped on the equip window is handed to its own Use overload and
                    // stays in its slot in the source container.
                    ReturnGrabbedItem();
                    ((ArmorItem)item).Use(player, hud, map);
                }
                else if (to == hud.getEquipWindow() && item is Shield shield)
                {
                    // As a dropped backpack puts one back: the shield sits centred in its slot and
                    // is worn; a shield worn before goes back to the inventory.
                    ReturnGrabbedItem();
                    from.RemoveItem(item);
                    Shield worn = player.Equipment.Shield;
                    if (worn != null)
                    {
                        to.RemoveItem(worn);
                        player.GetInventory().AddItemRandom(worn, false);
                    }
                    Rectangle slot = hud.getEquipWindow()._equipShieldBounds;
                    // Centres the shield in the slot: slot X 100 and Width 40 with a shield 20
                    // wide gives 100 + 20 - 10 = 110.
                    shield.LocalX = slot.X + slot.Width / 2 - shield.Width / 2;
                    shield.LocalY = slot.Y + slot.Height / 2 - shield.Height / 2;
                    to.AddItem(shield);
                    player.Equipment.EquipShield(shield);
                }
                else if (to == hud.getEquipWindow() && item is Accessory)
                {
                    ReturnGrabbedItem();
                    from.RemoveItem(item);
                    // When equipping fails, the accessory goes back into its source container.
                    if (!hud.getEquipWindow().TryEquipAccessory(item))
                    {
                        from.AddItem(item);
                    }
                }
                else
                {
                    ReturnGrabbedItem();
                    from.RemoveItem(item);
                    // This is set after ReturnGrabbedItem, because that call resets the position
                    // to the start.
                    item.LocalX = localX;
                    item.LocalY = localY;
                    to.AddItem(item);
                    AudioHandler.PlaySoundFX("ui_click");
                }
                // The container the item went into becomes the selected container.
                _selectedContainer = to;
                return;
            }
            QuickSlot quickSlot = NewHUD.GetQuickSlotAtPoint(mx, my);
            NewScrollSlot scrollSlot = NewHUD.GetScrollSlotAtPoint(mx, my);
            // Hotbar slots are checked only when no HUD element lies under the cursor.
            if (target == null && (quickSlot != null || scrollSlot != null))
            {
                // A quick slot takes the held items that say they can go in one; a manual hotbar
                // slot takes any item in place of its own.
                ReturnGrabbedItem();
                HeldItem heldItem = item as HeldItem;
                if (quickSlot != null && heldItem != null && heldItem.CanGoInQuickSlot)
                {
                    quickSlot.SetItem(heldItem);
                }
                else if (scrollSlot != null && NewHUD.ScrollSlotState == ScrollSlotState.MANUAL)
                {
                    scrollSlot.Contents.Clear();
                    scrollSlot.AddItem(item);
                    scrollSlot.SelectedItem = item;
                }
                return;
            }
            // Any other UI element refuses drops, and the item stays where it was.
            if (target != null)
            {
                ReturnGrabbedItem();
                return;
            }

            Vector2 globalMouse = GetGlobalMousePosition();
            // Cleared before the drop handlers run. If it is true afterwards, the drop counts as
            // taken, exactly as a true return does.
            _hackyReturnValue = false;
            InventoryItem worldItem = map.getInventoryItemAtPoint(globalMouse);
            StaticPrefab prefab = map.GetStaticPrefabAtPoint(globalMouse.X, globalMouse.Y, StaticPrefabType.NULL);
            bool taken = false;
            // A world item under the cursor takes precedence over a prefab.
            if (worldItem != null && worldItem != item)
            {
                taken = worldItem.ItemDroppedOnMe(item);
            }
            else if (prefab != null)
            {
                taken = prefab.ItemDroppedOnMe(item, globalMouse);
            }
            // Computed from the item's dragged position before ReturnGrabbedItem restores it, so
            // the item appears in the world where it was last drawn.
            Vector2 worldPos = SpaceGame.GetCamera().ScreenToWorld(new Vector2(from.X + item.LocalX, from.Y + item.LocalY));
            ReturnGrabbedItem();
            if (taken || _hackyReturnValue)
            {
                // The item is removed only if the taker left it in this container and out of the
                // world; a taker that already moved it is left alone.
                if (!item.IsInWorld && item.getContainer() == from)
                {
                    from.RemoveItem(item);
                }
                return;
            }

            // A world drop needs the cursor within grab range, room for the item at its position,
            // and a line of sight from the player's laser centre. If any check fails, the item
            // stays in its slot.
            if (GeomUtils.distance(globalMouse.X, globalMouse.Y, player.CurGlobalCenter.X, player.CurGlobalCenter.Y) <= player.GrabRange &&
                map.CanEntityFitPrecise(item, worldPos) &&
                map.IsLineOfSight(player._laserGlobalCenter, globalMouse, null, false))
            {
                from.RemoveItem(item);
                item.X = worldPos.X;
                item.Y = worldPos.Y;
                // Velocity is zeroed so the dropped item does not keep a speed it had before it
                // was picked up.
                item.VelX = 0;
                item.VelY = 0;
                map.ManagedAddItem(item);
            }
        }

        private void UpdateMouseUI(PlayerEntity player, Hud hud, Map map)
        {
            int mx = _currentMouseState.X;
            int my = _currentMouseState.Y;
            UIElement ui = hud.getUIElementAtPoint(mx, my);
            // Outside menu mode, elements that show only in the menu are ignored as if absent.
            if (ui != null && !player.IsMenuOpen && !ui.ShowOutOfMenu)
            {
                ui = null;
            }
            HUDButton hudButton = NewHUD.GetHUDButtonAtPoint(mx, my);
            QuickSlot quickSlot = NewHUD.GetQuickSlotAtPoint(mx, my);
            bool overSlot = NewHUD.GetScrollSlotAtPoint(mx, my) != null;
            Vector2 globalMouse = GetGlobalMousePosition();
            DialogueBox dialogueBox = DialogueHandler.GetDialogueBoxAtPoint(globalMouse);
            ItemDetailPopup popup = hud.GetItemDetailAtPoint(mx, my, hud, map);
            // Dragging a window or item also counts as being over the UI, so world clicks and
            // mouse actions are blocked while it lasts.
            _mouseOverUI = ui != null || hudButton != null || quickSlot != null || overSlot || dialogueBox != null || popup != null || _draggingElement != null || _grabbedItem != null;
            // Hover details show only over a container item and only while nothing is being
            // dragged.
            hud.HoveringOverItem(ui is Container && _grabbedItem == null ? GetItemAt((Container)ui, mx - ui.X, my - ui.Y) : null);

            if (_draggingElement != null)
            {
                _draggingElement.X = mx - _draggingOffset.X;
                _draggingElement.Y = my - _draggingOffset.Y;
            }
            else if (ui != null)
            {
                ui.MouseMove(mx - ui.X, my - ui.Y);
            }

            if (LeftPressed())
            {
                // Handled in a fixed order: detail popup, HUD button, quick slot, hotbar slot, UI
                // element, then dialogue box. A press anywhere but the popup clears its clicked
                // state.
                if (popup == null)
                {
                    hud.ItemDetailPopup.Clicked = false;
                }
                if (popup != null)
                {
                    NewHUD.TouchedItemDetails(mx, my, player, hud, map);
                }
                else if (hudButton != null)
                {
                    // The second argument is true when the menu is closed.
                    NewHUD.TouchedHUDButton(hudButton, !player.IsMenuOpen);
                }
                else if (quickSlot != null)
                {
                    NewHUD.TouchedQuickSlot(quickSlot);
                }
                else if (overSlot)
                {
                    NewHUD.TouchedScrollSlot(mx, my);
                }
                else if (ui != null)
                {
                    // A pressed element is raised to the top, and it will get MouseUp when the
                    // button is released.
                    hud.MoveUIElementToTop(ui);
                    float localX = mx - ui.X;
                    float localY = my - ui.Y;
                    _pressedElement = ui;
                    // Buttons inside an element take the press before any item grab.
                    if (ui.IsButtonAtPoint(localX, localY))
                    {
                        ui.MousePressed(localX, localY);
                    }
                    else
                    {
                        Container container = ui as Container;
                        if (container != null)
                        {
                            _selectedContainer = container;
                            GrabItem(container, localX, localY);
                        }
                        // With no item grabbed (not a container, an empty spot, or a refused
                        // pick-up), the element gets the press and may start a window drag from
                        // that point.
                        if (_grabbedItem == null)
                        {
                            ui.MousePressed(localX, localY);
                            if (ui.Draggable)
                            {
                                _draggingElement = ui;
                                _draggingOffset = new Vector2(localX, localY);
                            }
                        }
                    }
                }
                else if (dialogueBox != null)
                {
                    dialogueBox.Touched(globalMouse);
                }
            }

            // A fresh right click on a container item uses it, but only while nothing is dragged;
            // armor goes through its own Use overload.
            if (ui is Container && _grabbedItem == null && _currentMouseState.RightButton == ButtonState.Pressed && _oldMouseState.RightButton == ButtonState.Released)
            {
                InventoryItem item = GetItemAt((Container)ui, mx - ui.X, my - ui.Y);
                if (item is ArmorItem)
                {
                    ((ArmorItem)item).Use(player, hud, map);
                }
                else if (item != null)
                {
                    item.Use(player);
                }
            }

            if (_grabbedItem != null && _grabbedItemContainer != null)
            {
                // The item follows the cursor in the source container's coordinates, even when the
                // cursor is over another container.
                _grabbedItem.LocalX = (int)(mx - _grabbedItemContainer.X - _originLocalGrabPosition.X);
                _grabbedItem.LocalY = (int)(my - _grabbedItemContainer.Y - _originLocalGrabPosition.Y);
                if (ui == null)
                {
                    _grabbedItem.DraggingOverWorld(map, _grabbedItemContainer, _grabbedItem);
                }
            }

            // On release, the drop comes first, then the pressed element's MouseUp, then any
            // window drag ends.
            if (LeftReleased())
            {
                if (_grabbedItem != null)
                {
                    DropGrabbedItem(player, hud, map);
                }
                if (_pressedElement != null)
                {
                    _pressedElement.MouseUp(mx - _pressedElement.X, my - _pressedElement.Y);
                    // Its close button marks the element for removal from the HUD.
                    if (_pressedElement.IsRemoving)
                    {
                        hud.RemoveElement(_pressedElement);
                    }
                    _pressedElement = null;
                }
                _draggingElement = null;
            }

            // Wheel value is cumulative, so the frame's delta gives the direction: positive
            // scrolls up.
            int scroll = _currentMouseState.ScrollWheelValue - _oldMouseState.ScrollWheelValue;
            if (ui != null && scroll != 0)
            {
                if (scroll > 0) ui.ScrollUp(); else ui.ScrollDown();
            }
        }

        /// <summary>
        /// Wheel binds count as down only on frames with scroll in their direction; NULL and
        /// unlisted binds are never down.
        /// </summary>
        private static bool IsMouseBindDown(MouseState state, MouseBind bind, int scrollDelta)
        {
            switch (bind)
            {
                case MouseBind.LEFT: return state.LeftButton == ButtonState.Pressed;
                case MouseBind.RIGHT: return state.RightButton == ButtonState.Pressed;
                case MouseBind.MIDDLE: return state.MiddleButton == ButtonState.Pressed;
                case MouseBind.MB3: return state.XButton1 == ButtonState.Pressed;
                case MouseBind.MB4: return state.XButton2 == ButtonState.Pressed;
                case MouseBind.SCROLL_UP: return scrollDelta > 0;
                case MouseBind.SCROLL_DOWN: return scrollDelta < 0;
            }
            return false;
        }

        private static bool IsBindingDown(KeyBinding binding, KeyboardState keyboard, MouseState mouse, int scrollDelta)
        {
            // A binding is down if its key, its alternate key or its mouse bind is down.
            return (binding.Key != Keys.None && keyboard.IsKeyDown(binding.Key)) ||
                (binding.AltKey != Keys.None && keyboard.IsKeyDown(binding.AltKey)) ||
                IsMouseBindDown(mouse, binding.MouseBind, scrollDelta);
        }

        /// <summary>
        /// Sends every bound action its PRESSED, DOWN or RELEASED state for this frame. Clicks that
        /// land on the UI, or happen while an item is dragged or a prefab placed, do not reach the
        /// player.
        /// </summary>
        private void DispatchActions(GameTime gameTime, PlayerEntity player, Hud hud, bool typing)
        {
            int scrollDelta = _currentMouseState.ScrollWheelValue - _oldMouseState.ScrollWheelValue;
            Vector2 globalMouse = GetGlobalMousePosition();
            // Mouse presses are held back while over the UI, while placing a prefab, or while
            // targeting.
            bool blockMouse = _mouseOverUI || _inputState == InputState.PLACING_PREFAB || _targetType != TargetType.NULL;
            // This loops over a copy, so a change to the bound actions made while one is being
            // performed does not disturb the loop.
            foreach (BindableAction action in new System.Collections.Generic.List<BindableAction>(KeyBindingsHandler.GetBoundActions()))
            {
                KeyBinding binding = KeyBindingsHandler.GetBinding(action);
                bool down = IsBindingDown(binding, _currentKeyboardState, _currentMouseState, scrollDelta);
                // The old state is read with zero scroll, since a wheel bind has no earlier down
                // frame.
                bool wasDown = IsBindingDown(binding, _oldKeyboardState, _oldMouseState, 0);
                // While typing, bindings without a mouse bind are muted; a binding that also has a
                // mouse bind still reacts to its keys.
                if (typing && binding.MouseBind == MouseBind.NULL)
                {
                    down = false;
                    wasDown = false;
                }
                // Wheel binds send PRESSED on every scrolled frame and never RELEASED. Over the UI
                // they are muted, because the element scrolls instead.
                if (binding.MouseBind == MouseBind.SCROLL_UP || binding.MouseBind == MouseBind.SCROLL_DOWN)
                {
                    wasDown = false;
                    if (_mouseOverUI) down = false;
                }
                // Only fresh mouse presses, other than middle, are blocked; key presses always
                // pass. A left click on a HUD button is muted until release, and the release frame
                // is skipped too, so no RELEASED is sent.
                if (down && !wasDown && blockMouse && binding.MouseBind != MouseBind.NULL && binding.MouseBind != MouseBind.MIDDLE)
                {
                    _blockedActions.Add(action);
                }
                if (_blockedActions.Contains(action))
                {
                    if (!down)
                    {
                        _blockedActions.Remove(action);
                    }
                    continue;
                }
                // Fresh down gives PRESSED, held gives DOWN, and just released gives RELEASED; an
                // idle binding sends nothing.
                ActionState state = ActionState.NULL;
                if (down && !wasDown) state = ActionState.PRESSED;
                else if (down) state = ActionState.DOWN;
                else if (wasDown) state = ActionState.RELEASED;
                if (state != ActionState.NULL)
                {
                    KeyBindingsHandler.PerformAction(action, state, player, gameTime, hud, this, globalMouse.X, globalMouse.Y);
                }
            }
        }

        /// <summary>
        /// Releases every action still held, so nothing stays pressed while the game menu is up.
        /// </summary>
        private void ReleaseHeldActions(GameTime gameTime, PlayerEntity player, Hud hud)
        {
            Vector2 globalMouse = GetGlobalMousePosition();
            foreach (BindableAction action in new System.Collections.Generic.List<BindableAction>(KeyBindingsHandler.GetBoundActions()))
            {
                // The old states are used because they show what DispatchActions last saw as down,
                // so each action that received PRESSED or DOWN now gets its RELEASED.
                if (IsBindingDown(KeyBindingsHandler.GetBinding(action), _oldKeyboardState, _oldMouseState, 0))
                {
                    KeyBindingsHandler.PerformAction(action, ActionState.RELEASED, player, gameTime, hud, this, globalMouse.X, globalMouse.Y);
                }
            }
        }

        public void Update(GameTime gameTime, PlayerEntity player, Hud hud, Map map)
        {
            // This runs before the early return, so the device states keep advancing while
            // unfocused and no stale press fires when focus returns.
            UpdateStates();
            if (player == null || hud == null || map == null || !SpaceGame.HasFocus())
            {
                return;
            }

            // The debug toggle works only when cheats are allowed.
            if (KeyPressed(Keys.F3) && Settings.AllowCheats == 1)
            {
                DebugOpen = !DebugOpen;
            }

            if (SpaceGame._inGameMenuOpen)
            {
                // Held actions are released once, on the first menu frame.
                if (!_wasInGameMenuOpen)
                {
                    ReleaseHeldActions(gameTime, player, hud);
                }
                _wasInGameMenuOpen = true;
                // While the menu is open, only the Escape binding's key is read, and it closes the
                // menu; everything else is skipped.
                if (KeyPressed(KeyBindingsHandler.GetBoundKey(BindableAction.ESCAPE)))
                {
                    SpaceGame._inGameMenuOpen = false;
                }
                return;
            }

            _wasInGameMenuOpen = false;

            bool typing = hud.TakingChatInput;
            if (typing)
            {
                // Held actions are released once, when typing starts, so keys held at that moment
                // do not stay pressed.
                if (!_wasTyping)
                {
                    ReleaseHeldActions(gameTime, player, hud);
                }
                UpdateChat(player, hud);
            }
            _wasTyping = typing;

            UpdateMouseUI(player, hud, map);
            // Placement and targeting exclude each other within a frame, and placement is checked
            // first.
            if (_inputState == InputState.PLACING_PREFAB && _placingPrefab != null)
            {
                UpdatePlacingPrefab(player, map);
            }
            else if (_targetType != TargetType.NULL)
            {
                UpdateTargeting(map);
            }

            // typing holds the chat state from the start of the frame, so the Enter or Escape that
            // closed chat this frame still does not reach the actions; the second check catches
            // chat opened during this update.
            DispatchActions(gameTime, player, hud, typing || hud.TakingChatInput);
        }
    }
}
