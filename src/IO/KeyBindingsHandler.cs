/*
 * Maps each bindable action to a keyboard or mouse input and turns input events into player
 * effects. KeyBinding holds the inputs for one action. The handler keeps a dictionary of these,
 * fills it with defaults, lays the entries from KeyBindings.txt over them, and rewrites the whole
 * file after every rebind. PerformAction takes an action and its state. It first applies a held
 * flag or a menu toggle from two lookup tables, then runs a switch for actions that need more
 * work. The dictionary starts empty, so Initialize must run before any lookup can find a binding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.HeldItems.Guns;
using SignsOfLife.UI;

namespace SignsOfLife.IO
{
    /// <summary>
    /// One input bound to an action: a key (with an optional second key) or a mouse button.
    /// </summary>
    internal class KeyBinding
    {
        /// <summary>
        /// Keys.None means no primary key is set, AltKey uses the same rule, and MouseBind.NULL
        /// means no mouse input.
        /// </summary>
        public Keys Key;
        public Keys AltKey;
        public MouseBind MouseBind;

        public KeyBinding(Keys key, Keys altKey = Keys.None, MouseBind mouseBind = MouseBind.NULL)
        {
            Key = key;
            AltKey = altKey;
            MouseBind = mouseBind;
        }
    }

    /// <summary>
    /// Holds the keyboard and mouse binding of every BindableAction, keeps rebindings in
    /// KeyBindings.txt in the save directory, and turns each action into its effect on the player.
    /// </summary>
    internal static class KeyBindingsHandler
    {
        private const string BINDINGS_FILE = "KeyBindings.txt";
        private const double DOUBLE_TAP_MS = 250;
        /// <summary>
        /// Starts far in the past, so the first press in either direction can never count as a
        /// double tap, while now minus this value stays a finite number.
        /// </summary>
        private static double _lastLeftTapMS = double.MinValue / 2;
        private static double _lastRightTapMS = double.MinValue / 2;
        /// <summary>
        /// Also decides the line order that Save writes.
        /// </summary>
        private static Dictionary<BindableAction, KeyBinding> _bindings = new Dictionary<BindableAction, KeyBinding>();

        /// <summary>
        /// Actions that only hold a flag of the player while their input is down.
        /// </summary>
        private static readonly Dictionary<BindableAction, Action<PlayerEntity, bool>> _heldFlags = new Dictionary<BindableAction, Action<PlayerEntity, bool>>
        {
            { BindableAction.PRIMARY, (player, held) => player.LeftMouseDown = held },
            { BindableAction.WRIST_GRAB_LASER, (player, held) => player.MiddleMouseDown = held },
            { BindableAction.WRIST_GRAPPLE_LASER, (player, held) => player.GrappleButtonDown = held },
            { BindableAction.WRIST_LIGHT, (player, held) => player.HoldingLight = held },
            { BindableAction.WRIST_ORE_SCAN, (player, held) => player.HoldingOreScan = held },
            { BindableAction.WRIST_MAP, (player, held) => player.HoldingMap = held },
            { BindableAction.KICK, (player, held) => player.HoldingKick = held },
            { BindableAction.CLIMB, (player, held) => player.HoldingClimb = held },
            { BindableAction.DOWN, (player, held) => player.HoldingDown = held },
            { BindableAction.JUMP, (player, held) => player.HoldingSpace = held },
            { BindableAction.RUN, (player, held) => player.HoldingRun = held },
            { BindableAction.CROUCH, (player, held) => player.HoldingCrouch = held },
            { BindableAction.SHIELD_BLOCK, (player, held) => player.HoldingShield = held },
        };

        /// <summary>
        /// Actions that open or close a menu through its HUD button.
        /// </summary>
        private static readonly Dictionary<BindableAction, string> _menuButtons = new Dictionary<BindableAction, string>
        {
            { BindableAction.TOGGLE_INVENTORY, "Backpack" },
            { BindableAction.UI_MENU_EQUIP, "Equip" },
            { BindableAction.UI_MENU_MEG, "WristTool" },
            { BindableAction.UI_MENU_CRAFTING, "Crafting" },
            { BindableAction.UI_MENU_ARTIFACT, "Artifact" },
            { BindableAction.UI_MENU_PROJECTS, "Cybernetics" },
        };

        public static void Initialize()
        {
            // Defaults go in first, so any action that is missing from the file, or whose line
            // fails to parse, keeps its default.
            SetDefaults();
            Load();
        }

        public static void SetDefaults()
        {
            // Clearing first drops any rebinds held in memory; nothing is saved here.
            _bindings.Clear();
            // Mouse-bound actions get Keys.None for both keys, so GetBoundString shows the mouse
            // name.
            Bind(BindableAction.PRIMARY, Keys.None, Keys.None, MouseBind.LEFT);
            Bind(BindableAction.SECONDARY, Keys.None, Keys.None, MouseBind.RIGHT);
            Bind(BindableAction.WRIST_GRAB_LASER, Keys.None, Keys.None, MouseBind.MIDDLE);
            Bind(BindableAction.SCROLL_UP, Keys.None, Keys.None, MouseBind.SCROLL_UP);
            Bind(BindableAction.SCROLL_DOWN, Keys.None, Keys.None, MouseBind.SCROLL_DOWN);
            Bind(BindableAction.LEFT, Keys.A, Keys.Left);
            Bind(BindableAction.RIGHT, Keys.D, Keys.Right);
            Bind(BindableAction.CLIMB, Keys.W, Keys.Up);
            Bind(BindableAction.DOWN, Keys.S, Keys.Down);
            Bind(BindableAction.JUMP, Keys.Space);
            Bind(BindableAction.RUN, Keys.LeftShift);
            Bind(BindableAction.CROUCH, Keys.LeftControl);
            Bind(BindableAction.DODGE, Keys.LeftAlt);
            Bind(BindableAction.KICK, Keys.F);
            Bind(BindableAction.QUICK_SLOT_1, Keys.Q);
            Bind(BindableAction.QUICK_SLOT_2, Keys.E);
            Bind(BindableAction.QUICK_SLOT_3, Keys.Z);
            Bind(BindableAction.RELOAD, Keys.R);
            Bind(BindableAction.HOLSTER, Keys.H);
            Bind(BindableAction.TOGGLE_INVENTORY, Keys.I, Keys.Tab);
            Bind(BindableAction.OPEN_CHAT, Keys.Enter, Keys.T);
            Bind(BindableAction.ESCAPE, Keys.Escape);
            Bind(BindableAction.WRIST_LIGHT, Keys.L);
            Bind(BindableAction.WRIST_MAP, Keys.M);
            Bind(BindableAction.WRIST_ORE_SCAN, Keys.X);
            Bind(BindableAction.WRIST_GRAPPLE_LASER, Keys.G);
            Bind(BindableAction.SHIELD_BLOCK, Keys.B);
            Bind(BindableAction.BLOCK_ROTATE, Keys.OemPeriod);
            Bind(BindableAction.BLOCK_FLIP, Keys.OemComma);
            Bind(BindableAction.UI_MENU_EQUIP, Keys.U);
            Bind(BindableAction.UI_MENU_MEG, Keys.N);
            Bind(BindableAction.UI_MENU_CRAFTING, Keys.C);
            Bind(BindableAction.UI_MENU_PROJECTS, Keys.P);
            Bind(BindableAction.UI_MENU_ARTIFACT, Keys.O);
            Bind(BindableAction.AGIS_INVESTIGATE, Keys.V);
            Bind(BindableAction.SWITCH_HOTBAR_TYPE, Keys.Y);
            Bind(BindableAction.ZOOM_IN, Keys.OemPlus, Keys.Add);
            Bind(BindableAction.ZOOM_OUT, Keys.OemMinus, Keys.Subtract);
            // This relies on SCROLL_SLOT_1 to SCROLL_SLOT_6 being consecutive enum values, as
            // Keys.D1 to Keys.D6 are. For example, i = 2 binds SCROLL_SLOT_3 to D3.
            for (int i = 0; i < 6; i++)
            {
                Bind(BindableAction.SCROLL_SLOT_1 + i, Keys.D1 + i);
            }
            // SCROLL_SLOT_7 is bound on its own, and PerformAction also gives it a fixed index, so
            // its place in the enum does not matter.
            Bind(BindableAction.SCROLL_SLOT_7, Keys.D7);
            Bind(BindableAction.SCROLL_LEFT, Keys.OemOpenBrackets);
            Bind(BindableAction.SCROLL_RIGHT, Keys.OemCloseBrackets);
        }

        private static void Bind(BindableAction action, Keys key, Keys altKey = Keys.None, MouseBind mouseBind = MouseBind.NULL)
        {
            _bindings[action] = new KeyBinding(key, altKey, mouseBind);
        }

        private static string GetBindingsPath()
        {
            // Reading this field runs IOHandler's static constructor, so it is normally the Saves
            // folder. The fallback is the user-data root itself, or the current directory.
            string dir = IOHandler._saveDirectoryPath;
            if (string.IsNullOrEmpty(dir))
            {
                dir = Environment.GetEnvironmentVariable("SIGNS_OF_LIFE_USER_DATA") ?? ".";
            }
            return Path.Combine(dir, BINDINGS_FILE);
        }

        /// <summary>
        /// Lines read ACTION=key,altKey,mouseBind; lines that do not parse keep the default.
        /// </summary>
        public static void Load()
        {
            string path = GetBindingsPath();
            if (!File.Exists(path))
            {
                // With no file, the defaults stay in place and nothing is written.
                return;
            }
            try
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    // The expected line looks like "RELOAD=R,None,NULL": it must split into
                    // exactly two halves on '=' and exactly three parts on ','.
                    string[] halves = line.Split('=');
                    string[] parts = halves.Length == 2 ? halves[1].Split(',') : null;
                    BindableAction action;
                    Keys key, altKey;
                    MouseBind mouseBind;
                    // Each name must parse into its enum, otherwise the whole line is skipped.
                    // Only the action name is trimmed.
                    if (parts != null && parts.Length == 3 && Enum.TryParse(halves[0].Trim(), out action) &&
                        Enum.TryParse(parts[0], out key) && Enum.TryParse(parts[1], out altKey) && Enum.TryParse(parts[2], out mouseBind))
                    {
                        Bind(action, key, altKey, mouseBind);
                    }
                }
            }
            catch (Exception e)
            {
                // Only a failure to read the file ends up here; lines already applied before the
                // failure stay bound.
                Logger.WriteLine("Could not read key bindings: " + e.Message);
            }
        }

        public static void Save()
        {
            try
            {
                List<string> lines = new List<string>();
                foreach (KeyValuePair<BindableAction, KeyBinding> pair in _bindings)
                {
                    // Writes names in the same form Load parses, for example "LEFT=A,Left,NULL".
                    lines.Add(pair.Key + "=" + pair.Value.Key + "," + pair.Value.AltKey + "," + pair.Value.MouseBind);
                }
                // Replaces the whole file with the current bindings of every action.
                File.WriteAllLines(GetBindingsPath(), lines);
            }
            catch (Exception e)
            {
                Logger.WriteLine("Could not save key bindings: " + e.Message);
            }
        }

        /// <summary>
        /// Binds the action to a key alone; any other action on that key loses it.
        /// </summary>
        public static void Rebind(BindableAction action, Keys key)
        {
            // The key is taken away from every action's primary and second key, including the
            // action's own old binding.
            foreach (KeyBinding binding in _bindings.Values)
            {
                if (binding.Key == key) binding.Key = Keys.None;
                if (binding.AltKey == key) binding.AltKey = Keys.None;
            }
            Bind(action, key);
            Save();
        }

        public static void Rebind(BindableAction action, MouseBind mouseBind)
        {
            foreach (KeyBinding binding in _bindings.Values)
            {
                // Other actions lose only this mouse input; their keys stay.
                if (binding.MouseBind == mouseBind) binding.MouseBind = MouseBind.NULL;
            }
            // The action keeps only the mouse input and loses both of its keys.
            Bind(action, Keys.None, Keys.None, mouseBind);
            Save();
        }

        public static KeyBinding GetBinding(BindableAction action)
        {
            KeyBinding binding;
            // Returns null for an action that has no entry; GetBoundKey, GetBoundString and
            // GetBindableActionLabel all check for this.
            _bindings.TryGetValue(action, out binding);
            return binding;
        }

        public static IEnumerable<BindableAction> GetBoundActions()
        {
            // Returns the dictionary's live key collection, not a copy.
            return _bindings.Keys;
        }

        public static Keys GetBoundKey(BindableAction action)
        {
            KeyBinding binding = GetBinding(action);
            return binding == null ? Keys.None : binding.Key;
        }

        public static string GetMouseBindString(MouseBind mouseBind)
        {
            switch (mouseBind)
            {
                case MouseBind.LEFT: return "Left Mouse";
                case MouseBind.RIGHT: return "Right Mouse";
                case MouseBind.MIDDLE: return "Middle Mouse";
                case MouseBind.SCROLL_UP: return "Scroll Up";
                case MouseBind.SCROLL_DOWN: return "Scroll Down";
                case MouseBind.MB3: return "Mouse 4";
                case MouseBind.MB4: return "Mouse 5";
            }
            // MouseBind.NULL and any value not listed above give an empty string.
            return "";
        }

        public static string GetKeyString(Keys key)
        {
            if (key >= Keys.D0 && key <= Keys.D9)
            {
                // Digit keys show as the bare digit, for example Keys.D7 minus Keys.D0 gives 7.
                return ((int)(key - Keys.D0)).ToString();
            }
            switch (key)
            {
                case Keys.LeftShift: return "Left Shift";
                case Keys.LeftControl: return "Left Ctrl";
                case Keys.LeftAlt: return "Left Alt";
                case Keys.OemPeriod: return ".";
                case Keys.OemComma: return ",";
                case Keys.OemPlus: return "+";
                case Keys.OemMinus: return "-";
                case Keys.OemOpenBrackets: return "[";
                case Keys.OemCloseBrackets: return "]";
            }
            // Keys not listed show as their enum name, for example "Tab" or "Escape".
            return key.ToString();
        }

        /// <summary>
        /// The input that performs the action, e.g. "I" or "Left Mouse"; "Unbound" when none is.
        /// </summary>
        public static string GetBoundString(BindableAction action)
        {
            KeyBinding binding = GetBinding(action);
            if (binding == null)
            {
                return "Unbound";
            }
            // When several inputs are set, the mouse input wins, then the primary key, then the
            // second key.
            if (binding.MouseBind != MouseBind.NULL)
            {
                return GetMouseBindString(binding.MouseBind);
            }
            if (binding.Key != Keys.None)
            {
                return GetKeyString(binding.Key);
            }
            if (binding.AltKey != Keys.None)
            {
                return GetKeyString(binding.AltKey);
            }
            return "Unbound";
        }

        /// <summary>
        /// The bound input in brackets, naming the second key too: "[I / Tab]".
        /// </summary>
        public static string GetBindableActionLabel(BindableAction action)
        {
            KeyBinding binding = GetBinding(action);
            string label = GetBoundString(action);
            // The second key is added only when there is no mouse input and both keys are set. For
            // example, ZOOM_IN gives "[+ / Add]".
            if (binding != null && binding.MouseBind == MouseBind.NULL && binding.Key != Keys.None && binding.AltKey != Keys.None)
            {
                label += " / " + GetKeyString(binding.AltKey);
            }
            return "[" + label + "]";
        }

        /// <summary>
        /// Readable name of an action for the controls list, e.g. "Quick Slot 1".
        /// </summary>
        public static string GetActionName(BindableAction action)
        {
            // The text is lowered before ToTitleCase because ToTitleCase leaves all-capital words
            // unchanged. For example, UI_MENU_CRAFTING becomes "menu crafting" and then "Menu
            // Crafting".
            string name = action.ToString().Replace("UI_MENU_", "MENU_").Replace('_', ' ').ToLowerInvariant();
            return System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToTitleCase(name);
        }

        /// <summary>
        /// True when this press of LEFT or RIGHT follows a press of the same direction within
        /// DOUBLE_TAP_MS.
        /// </summary>
        private static bool IsDoubleTap(bool right, GameTime gameTime)
        {
            // Each press stores its time for its own direction and is compared with the previous
            // press in that same direction. For example, left presses at 1000 ms and 1200 ms are
            // 200 ms apart, which is within 250, so this returns true. Both directions are then
            // reset, so a third quick tap starts a new pair.
            double now = gameTime.TotalGameTime.TotalMilliseconds;
            double last = right ? _lastRightTapMS : _lastLeftTapMS;
            if (right) _lastRightTapMS = now; else _lastLeftTapMS = now;
            if (now - last <= DOUBLE_TAP_MS)
            {
                _lastLeftTapMS = _lastRightTapMS = double.MinValue / 2;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies one action in the given state. DOWN repeats every frame while the input is held;
        /// PRESSED and RELEASED come once. input is null outside the game state.
        /// </summary>
        public static void PerformAction(BindableAction action, ActionState actionState, PlayerEntity player, GameTime gameTime, Hud hud, GameInput input, float mx, float my)
        {
            // With no player, nothing happens, not even a held flag update.
            if (player == null)
            {
                return;
            }
            // DOWN and PRESSED count as held; RELEASED gives false, which clears the held flags.
            bool held = actionState == ActionState.DOWN || actionState == ActionState.PRESSED;
            bool pressed = actionState == ActionState.PRESSED;
            Action<PlayerEntity, bool> setHeldFlag;
            string menuButton;
            // The menu table is checked only for actions that are not in the held-flag table. The
            // switch below still runs for every action, so WRIST_MAP sets its held flag and also
            // toggles the scan button when pressed.
            if (_heldFlags.TryGetValue(action, out setHeldFlag))
            {
                setHeldFlag(player, held);
            }
            else if (_menuButtons.TryGetValue(action, out menuButton))
            {
                // Passes whether no menu is open.
                if (pressed) NewHUD.TouchedHUDButtonHelper(menuButton, !player.IsMenuOpen);
            }

            switch (action)
            {
                case BindableAction.SECONDARY:
                    player.RightMouseDown = held;
                    // input is null outside the game state; in that case only the flag is set and
                    // nothing is used at the cursor point.
                    if (pressed && input != null)
                    {
                        input.UseAtPoint(player, new Vector2(mx, my));
                    }
                    break;
                case BindableAction.LEFT:
                case BindableAction.RIGHT:
                    bool right = action == BindableAction.RIGHT;
                    if (right) player.MovingRight = held; else player.MovingLeft = held;
                    // Because of short-circuiting, IsDoubleTap runs only on presses, so a tap is
                    // timed even when the dodge setting then refuses it. DodgeType 0 dodges on any
                    // double tap, 1 only while run is held, and any other value never dodges.
                    if (pressed && IsDoubleTap(right, gameTime) && (Settings.DodgeType == 0 || (Settings.DodgeType == 1 && player.HoldingRun)))
                    {
                        player.Dodge(right);
                    }
                    break;
                case BindableAction.DODGE:
                    if (pressed)
                    {
                        // The direction comes from current movement first, and from facing only
                        // when neither direction is held. With both held it dodges right; with
                        // neither held and facing left it dodges left.
                        player.Dodge(player.MovingRight || (!player.MovingLeft && !player.FacingLeft));
                    }
                    break;
                case BindableAction.DODGE_LEFT:
                case BindableAction.DODGE_RIGHT:
                    if (pressed)
                    {
                        player.Dodge(action == BindableAction.DODGE_RIGHT);
                    }
                    break;
                case BindableAction.QUICK_SLOT_1:
                case BindableAction.QUICK_SLOT_2:
                case BindableAction.QUICK_SLOT_3:
                    // Maps QUICK_SLOT_1, 2 and 3 to slots 0, 1 and 2.
                    int slotIndex = action == BindableAction.QUICK_SLOT_1 ? 0 : (action == BindableAction.QUICK_SLOT_2 ? 1 : 2);
                    if (pressed)
                    {
                        // Presses and releases are reported once each; DOWN frames report neither.
                        NewHUD.PressedQuickSlot(gameTime, slotIndex);
                    }
                    else if (actionState == ActionState.RELEASED)
                    {
                        NewHUD.ReleasedQuickSlot(gameTime, slotIndex);
                    }
                    // Only slots 0 and 1 have an active flag on the player; slot 2 sets none.
                    if (slotIndex == 0) player.QuickSlot0Active = held;
                    if (slotIndex == 1) player.QuickSlot1Active = held;
                    break;
                case BindableAction.RELOAD:
                    // A held item that is not a Gun ignores the reload.
                    if (pressed && player.HeldItem is Gun)
                    {
                        ((Gun)player.HeldItem).Reload();
                    }
                    break;
                case BindableAction.HOLSTER:
                    if (pressed)
                    {
                        player.holster();
                    }
                    break;
                case BindableAction.SCROLL_SLOT_1:
                case BindableAction.SCROLL_SLOT_2:
                case BindableAction.SCROLL_SLOT_3:
                case BindableAction.SCROLL_SLOT_4:
                case BindableAction.SCROLL_SLOT_5:
                case BindableAction.SCROLL_SLOT_6:
                case BindableAction.SCROLL_SLOT_7:
                    if (pressed)
                    {
                        // Slots 1 to 6 take their index from their distance to SCROLL_SLOT_1, for
                        // example SCROLL_SLOT_4 gives 3, while SCROLL_SLOT_7 is fixed at 6.
                        int index = action == BindableAction.SCROLL_SLOT_7 ? 6 : (int)action - (int)BindableAction.SCROLL_SLOT_1;
                        GameInput.SelectScrollSlot(index);
                    }
                    break;
                case BindableAction.SCROLL_UP:
                    // Does nothing when no slot is selected.
                    if (pressed && NewHUD.SelectedSlot != null) NewHUD.SelectedSlot.ScrollUp(player);
                    break;
                case BindableAction.SCROLL_DOWN:
                    if (pressed && NewHUD.SelectedSlot != null) NewHUD.SelectedSlot.ScrollDown(player);
                    break;
                case BindableAction.SCROLL_LEFT:
                    // Left passes -1 and right passes +1 to the same method.
                    if (pressed) GameInput.ScrollSlots(-1);
                    break;
                case BindableAction.SCROLL_RIGHT:
                    if (pressed) GameInput.ScrollSlots(1);
                    break;
                case BindableAction.WRIST_MAP:
                    if (pressed) NewHUD.TouchedHUDButtonHelper("HUD_SCAN_TOGGLE", false);
                    break;
                case BindableAction.AGIS_INVESTIGATE:
                    if (pressed) NewHUD.TouchedHUDButtonHelper("HUD_AGIS_TOGGLE", false);
                    break;
                case BindableAction.SWITCH_HOTBAR_TYPE:
                    if (pressed)
                    {
                        AudioHandler.PlaySoundFX("ArrowButton");
                        NewHUD.ToggleSwap();
                    }
                    break;
                case BindableAction.BLOCK_ROTATE:
                    // BLOCK_ROTATE passes false and BLOCK_FLIP passes true to the same method;
                    // both need the game-state input.
                    if (pressed && input != null) input.RotatePlacingPrefab(false);
                    break;
                case BindableAction.BLOCK_FLIP:
                    if (pressed && input != null) input.RotatePlacingPrefab(true);
                    break;
                case BindableAction.ZOOM_IN:
                    // Uses held rather than pressed, so zoom repeats on every DOWN frame for as
                    // long as the input stays down.
                    if (held) GameInput.AdjustZoom(gameTime, 1);
                    break;
                case BindableAction.ZOOM_OUT:
                    if (held) GameInput.AdjustZoom(gameTime, -1);
                    break;
                case BindableAction.OPEN_CHAT:
                    if (pressed && input != null) input.OpenChat();
                    break;
                case BindableAction.ESCAPE:
                    // Escape is handled only in the game state, where input is set.
                    if (pressed && input != null) input.Escape(player, hud);
                    break;
            }
        }
    }
}
