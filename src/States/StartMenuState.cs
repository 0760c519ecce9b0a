/*
 * Runs the title screen: a star background with drifting specks, a column of main buttons, and
 * separate screens for new game, loading, joining, settings and mods. Update always refreshes
 * input, Steam and the specks, but clicks go to one layer only: the newest live popup, else the
 * open SubMenu, else the main buttons. Draw paints the background, then either the logo and main
 * buttons or the open screen, with the top popup last. Each SubMenu lays itself out in Build
 * whenever it opens or the resolution changes, and gets clicks by label through ButtonPressed. New
 * and loaded games put a MapLoadingState in place, then give it the player and the work.
 */
using System;
using System.Collections.Generic;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.States.StartMenuStuff;
using SignsOfLife.Steam;
using SignsOfLife.UI;
using SignsOfLife.UI.MenuControls;
using SignsOfLife.UI.Menus;
using SignsOfLife.Utils;
using Steamworks;

namespace SignsOfLife.States
{
    /// <summary>
    /// The main menu: new game (character and world), load game, join game, settings, mods and
    /// quit, over a drifting star field while the title song plays. The screens other than the
    /// first are SubMenus kept in _curMenu; popups sit above everything.
    /// </summary>
    internal class StartMenuState : State
    {
        /// <summary>
        /// Null while the main buttons show. Setting it through OpenMenu also builds the screen.
        /// </summary>
        public SubMenu _curMenu;

        private SpriteBatch _spriteBatch;
        private Texture2D _backgroundTexture;
        private Texture2D _logoTexture;
        private Input _menuInput = new Input();
        private List<StartMenuButton> _mainButtons = new List<StartMenuButton>();
        private List<MovingBackgroundFlair> _flairs = new List<MovingBackgroundFlair>();
        /// <summary>
        /// Counts down to the next speck. It starts at zero, so the first speck appears on the
        /// first update.
        /// </summary>
        private float _flairSpawnMS;
        /// <summary>
        /// Only the last popup gets input and is drawn. Dead popups are dropped at the start of
        /// each Update.
        /// </summary>
        private List<PromptMenu> _popups = new List<PromptMenu>();

        /// <summary>
        /// These labels are also the cases MainButtonPressed switches on, so a renamed label needs
        /// the matching case changed.
        /// </summary>
        private static readonly string[] MAIN_BUTTONS = { "New Game", "Load Game", "Join Game", "Settings", "Mods", "Quit" };

        public override void Initialize()
        {
            base.Initialize();
            _spriteBatch = new SpriteBatch(SpaceGame.GetGraphicsDevice());
            // Subscribed here and removed in End. Without the removal, this menu would keep
            // receiving typed characters after it is replaced.
            EventInput.CharEntered += CharEntered;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            _backgroundTexture = ContentHandler.GetTexture("Sprites/Background/stars_new_cropped");
            _logoTexture = ContentHandler.GetTexture("Sprites/logoStamp");
            // The buttons are placed below the logo, so the logo texture has to be loaded first.
            BuildMainButtons();
        }

        public override void Start()
        {
            base.Start();
            SpaceGame.GameRunning = false;
            SpaceGame._inGameMenuOpen = false;
            AudioHandler.PlaySong(AudioHandler._titleScreenSongData);
        }

        public override void End(State nextState)
        {
            base.End(nextState);
            EventInput.CharEntered -= CharEntered;
        }

        public override void Dispose()
        {
            _spriteBatch.Dispose();
            base.Dispose();
        }

        public override void ChangeResolution(int width, int height)
        {
            base.ChangeResolution(width, height);
            // The main buttons and the open screen are placed using SCREEN_WIDTH and
            // SCREEN_HEIGHT, so both are laid out again for the new size.
            BuildMainButtons();
            if (_curMenu != null)
            {
                _curMenu.Build();
            }
        }

        private void BuildMainButtons()
        {
            _mainButtons.Clear();
            // The first button is 30 below the logo's bottom edge, and the logo is drawn at a
            // sixth of the screen height. Each further button is 50 lower. For example, at 1080
            // high with a 200-high logo the buttons start at 410 and the sixth is at 660.
            float y = SpaceGame.SCREEN_HEIGHT / 6 + _logoTexture.Height + 30;
            foreach (string label in MAIN_BUTTONS)
            {
                // CreateButton takes x as the horizontal centre and y as the top edge.
                _mainButtons.Add(SubMenu.CreateButton(label, new Vector2(SpaceGame.SCREEN_WIDTH / 2, y)));
                y += 50;
            }
        }

        public void AddPopup(PromptMenu promptMenu)
        {
            _popups.Add(promptMenu);
        }

        public void OpenMenu(SubMenu menu)
        {
            _curMenu = menu;
            if (menu != null)
            {
                menu.Build();
            }
        }

        private void CharEntered(object sender, TextInputEventArgs e)
        {
            // Typing reaches the screen only when no popup is open, matching Update, where an open
            // popup takes all clicks.
            if (_curMenu != null && _popups.Count == 0)
            {
                _curMenu.CharEntered(e.Character);
            }
        }

        private void MainButtonPressed(string label)
        {
            switch (label)
            {
                case "New Game":
                    // A new screen object is made on each press, so choices made on an earlier
                    // visit start over.
                    OpenMenu(new NewGameMenu(this));
                    break;
                case "Load Game":
                    OpenMenu(new LoadGameMenu(this));
                    break;
                case "Join Game":
                    OpenMenu(new JoinGameMenu(this));
                    break;
                case "Settings":
                    OpenMenu(new SettingsMenu(this));
                    break;
                case "Mods":
                    OpenMenu(new ModsMenu(this));
                    break;
                case "Quit":
                    SpaceGame.QuitGame();
                    break;
            }
        }

        /// <summary>
        /// Asteroid-like specks drift across the stars and are replaced as they leave the screen.
        /// </summary>
        private void UpdateFlairs(GameTime gameTime)
        {
            _flairSpawnMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // At most 12 specks exist at once. After each spawn, the next wait is a random 800 to
            // 2500 ms.
            if (_flairSpawnMS <= 0 && _flairs.Count < 12)
            {
                _flairSpawnMS = MathUtils.random.Next(800, 2500);
                // Falls back to the white square when there is no circle sprite.
                Texture2D texture = Graphics._circleSprite ?? Graphics._whiteSquare;
                float y = MathUtils.random.Next(SpaceGame.SCREEN_HEIGHT);
                Vector2 velocity = new Vector2(MathUtils.random.Next(15, 60), MathUtils.random.Next(-10, 10));
                // Dividing a 5 to 40 pixel target by the texture width gives the same on-screen
                // size for any texture. For example, 20 on a 64-wide circle gives 0.3125. Math.Max
                // keeps a zero width from dividing by zero.
                float scale = MathUtils.random.Next(5, 40) / (float)Math.Max(texture.Width, 1);
                // Specks start 40 left of the screen at a random height, with a rightward x
                // velocity of 15 to 60 and a small y drift.
                _flairs.Add(new MovingBackgroundFlair(texture, texture.Bounds, new Vector2(-40, y), velocity, 0f,
                    MathUtils.random.Next(-100, 100) / 100f, scale));
            }
            // The loop runs backward so RemoveAt doesn't skip the speck after a removed one.
            for (int i = _flairs.Count - 1; i >= 0; i--)
            {
                _flairs[i].Update(gameTime);
                if (_flairs[i]._isDead)
                {
                    _flairs.RemoveAt(i);
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            _menuInput.Update(gameTime);
            // Input states, Steam callbacks and the workshop handler update every frame, even
            // while a popup or screen has focus.
            GameInput.UpdateStates();
            SteamHandler.Update(gameTime);
            if (SteamWorkshopHandler.singleton != null)
            {
                SteamWorkshopHandler.singleton.Update(gameTime);
            }
            UpdateFlairs(gameTime);

            // Dead popups are removed before one is picked, so a popup closed last frame no longer
            // takes input.
            for (int i = _popups.Count - 1; i >= 0; i--)
            {
                if (_popups[i]._isDead)
                {
                    _popups.RemoveAt(i);
                }
            }
            // Only the newest popup updates, and returning here keeps its clicks from reaching the
            // screen or the buttons beneath it.
            if (_popups.Count > 0)
            {
                _popups[_popups.Count - 1].Update(gameTime);
                return;
            }

            if (_curMenu != null)
            {
                _curMenu.Update(gameTime);
                return;
            }

            if (GameInput.LeftPressed())
            {
                Vector2 mouse = new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
                foreach (StartMenuButton button in _mainButtons)
                {
                    // The first available button under the cursor wins. Unavailable buttons ignore
                    // clicks.
                    if (button.IsAtPoint(mouse) && button._available)
                    {
                        AudioHandler.PlaySoundFX("ui_click");
                        MainButtonPressed(button._label);
                        break;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpaceGame.GetGraphicsDevice().Clear(Color.Black);
            Vector2 center = new Vector2(SpaceGame.SCREEN_WIDTH / 2, SpaceGame.SCREEN_HEIGHT / 2);

            _spriteBatch.Begin();
            float scale = Math.Max((float)SpaceGame.SCREEN_WIDTH / _backgroundTexture.Width, (float)SpaceGame.SCREEN_HEIGHT / _backgroundTexture.Height);
            _spriteBatch.Draw(_backgroundTexture, center, _backgroundTexture.Bounds, Color.White, 0f, new Vector2(_backgroundTexture.Width / 2, _backgroundTexture.Height / 2), scale, SpriteEffects.None, 0f);
            foreach (MovingBackgroundFlair flair in _flairs)
            {
                flair.Draw(_spriteBatch);
            }
            // The logo and main buttons are hidden while a screen is open, and that screen's own
            // title takes their place.
            if (_curMenu == null)
            {
                _spriteBatch.Draw(_logoTexture, new Vector2(SpaceGame.SCREEN_WIDTH / 2 - _logoTexture.Width / 2, SpaceGame.SCREEN_HEIGHT / 6), Color.White);
                SubMenu.DrawButtons(_spriteBatch, _mainButtons, gameTime);
            }
            string version = "Version " + SpaceGame.VERSION_STRING;
            Vector2 versionSize = ContentHandler.SpriteFontSmall.MeasureString(version);
            // The version text sits 10 pixels in from the bottom-left corner on every screen.
            _spriteBatch.DrawString(ContentHandler.SpriteFontSmall, version, new Vector2(10, SpaceGame.SCREEN_HEIGHT - versionSize.Y - 10), Color.Cyan);
            // SubMenu.Draw begins its own batch on the same SpriteBatch, so this batch has to end
            // first.
            _spriteBatch.End();

            if (_curMenu != null)
            {
                _curMenu.Draw(_spriteBatch, gameTime);
            }
            if (_popups.Count > 0)
            {
                _popups[_popups.Count - 1].Draw(_spriteBatch);
            }
        }

        /// <summary>
        /// One screen of the start menu: a title, text buttons along the bottom, and optionally a
        /// scrolling box of setting rows or other panels.
        /// </summary>
        internal abstract class SubMenu
        {
            protected StartMenuState _state;
            protected string _title;
            protected List<StartMenuButton> _buttons = new List<StartMenuButton>();
            protected PanelBox _panelBox;
            protected Rectangle _boxRect;
            protected string _message;
            /// <summary>
            /// Mirrors the SettingPanels added through AddOption, so Update can pass input to their
            /// option boxes.
            /// </summary>
            private List<SettingPanel> _settingRows = new List<SettingPanel>();
            /// <summary>
            /// Maps each option box to its callback. It is cleared on every Build along with the
            /// rows, because Build creates new boxes.
            /// </summary>
            private Dictionary<OptionBox, Action<int>> _optionActions = new Dictionary<OptionBox, Action<int>>();

            protected SubMenu(StartMenuState state, string title)
            {
                _state = state;
                _title = title;
            }

            public static StartMenuButton CreateButton(string label, Vector2 center)
            {
                Vector2 size = ContentHandler.SpriteFontLarge.MeasureString(label);
                // The label is centred on x with its top at y, rounded to whole pixels. The
                // rectangle is the label's measured size at the origin.
                Vector2 pos = new Vector2((int)(center.X - size.X / 2), (int)center.Y);
                return new StartMenuButton(label, size, pos, new Rectangle(0, 0, (int)size.X, (int)size.Y));
            }

            /// <summary>
            /// Hovered buttons glow in and out; unavailable ones are greyed.
            /// </summary>
            public static void DrawButtons(SpriteBatch spriteBatch, List<StartMenuButton> buttons, GameTime gameTime)
            {
                Vector2 mouse = new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
                // The glow changes by 4 per second, so going from none to full takes a quarter
                // second. At 60 frames a second, each frame adds about 0.067.
                float step = (float)gameTime.ElapsedGameTime.TotalSeconds * 4f;
                foreach (StartMenuButton button in buttons)
                {
                    bool hover = button._available && button.IsAtPoint(mouse);
                    button._glowAlpha = MathHelper.Clamp(button._glowAlpha + (hover ? step : -step), 0f, 1f);
                    Color color = button._available ? Color.Lerp(Color.Cyan, Color.White, button._glowAlpha) : Color.Gray;
                    spriteBatch.DrawString(ContentHandler.SpriteFontLarge, button._label, button._position, color);
                }
            }

            /// <summary>
            /// Lays the screen out for the current resolution.
            /// </summary>
            public virtual void Build()
            {
                // Everything is cleared first, because Build runs again on resolution changes and
                // page changes and re-adds its buttons and rows each time.
                _buttons.Clear();
                _settingRows.Clear();
                _optionActions.Clear();
                // The box is at most 760 by 440, keeps at least 40 pixels free on each side and
                // 220 pixels of height free, and starts 110 from the top, below the title. For
                // example, a 1280x720 screen gives 760x440 at x 260.
                int width = Math.Min(760, SpaceGame.SCREEN_WIDTH - 80);
                int height = Math.Min(440, SpaceGame.SCREEN_HEIGHT - 220);
                CreateBox(new Rectangle(SpaceGame.SCREEN_WIDTH / 2 - width / 2, 110, width, height));
            }

            /// <summary>
            /// The scrolling box fills rect, with its scroll buttons and bar along the right edge.
            /// </summary>
            protected void CreateBox(Rectangle rect)
            {
                _boxRect = rect;
                int width = rect.Width;
                int height = rect.Height;
                // PanelBox rectangles are relative to the box's top-left corner. The right 36
                // pixels hold two scroll buttons, each 38 high, at the top and bottom, with the
                // bar between them. For example, a 760x440 box gives a 724-wide panel area and a
                // bar 364 high at x 730.
                _panelBox = new PanelBox(new Rectangle(0, 0, width - 36, height),
                    new Rectangle(width - 30, 0, 28, 38),
                    new Rectangle(width - 30, height - 38, 28, 38),
                    new Rectangle(width - 30, 38, 28, height - 76),
                    new Rectangle(width - 30, 38, 28, height - 76));
                // Rows are 10 narrower than the panel area and 40 high, unless a screen changes
                // PanelHeight as JoinGameMenu does.
                _panelBox.PanelWidth = width - 46;
                _panelBox.PanelHeight = 40;
            }

            protected void AddBottomButtons(params string[] labels)
            {
                // Buttons are centred as a group 30 below the box, at most 220 apart. For example,
                // two labels on a 1280 screen give a spacing of 220 and centres at 530 and 750.
                float spacing = Math.Min(220, SpaceGame.SCREEN_WIDTH / (labels.Length + 1));
                float x = SpaceGame.SCREEN_WIDTH / 2 - spacing * (labels.Length - 1) / 2f;
                foreach (string label in labels)
                {
                    _buttons.Add(CreateButton(label, new Vector2(x, _boxRect.Bottom + 30)));
                    x += spacing;
                }
            }

            /// <summary>
            /// Adds a SettingPanel row whose option box calls onChange with the new index.
            /// </summary>
            protected OptionBox AddOption(string label, List<string> options, int selected, Action<int> onChange)
            {
                int width = _panelBox.PanelWidth;
                OptionBox optionBox = new OptionBox(new Vector2(width / 2, 0), width / 2, _panelBox.PanelHeight, label, options, selected);
                _panelBox.AddPanel(ContentHandler.SpriteFont, label, optionBox);
                // The new row is taken as the last entry of Panels and cast to SettingPanel.
                _settingRows.Add((SettingPanel)_panelBox.Panels[_panelBox.Panels.Count - 1]);
                // With a null onChange the option box is still shown, but no handler is attached.
                if (onChange != null)
                {
                    _optionActions[optionBox] = onChange;
                    optionBox.OptionChanged += OptionChanged;
                }
                return optionBox;
            }

            private void OptionChanged(object sender, EventArgs e)
            {
                OptionBox optionBox = (OptionBox)sender;
                // Finds the callback by the box that raised the event and passes it the box's new
                // SelectedIndex.
                _optionActions[optionBox](optionBox.SelectedIndex);
            }

            /// <summary>
            /// Both ends are included: Range(0, 11) gives the twelve strings "0" to "11", so each
            /// index equals its number.
            /// </summary>
            protected static List<string> Range(int min, int max)
            {
                List<string> list = new List<string>();
                for (int i = min; i <= max; i++)
                {
                    list.Add(i.ToString());
                }
                return list;
            }

            protected static List<string> Options(params string[] options)
            {
                return new List<string>(options);
            }

            public virtual void CharEntered(char character)
            {
            }

            /// <summary>
            /// Receives the label of the clicked button, and subclasses tell buttons apart by that
            /// text.
            /// </summary>
            protected abstract void ButtonPressed(string label);

            protected void Back()
            {
                // Clearing _curMenu returns to the main buttons.
                _state.OpenMenu(null);
            }

            protected bool IsMouseInBox()
            {
                return _boxRect.Contains(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
            }

            public virtual void Update(GameTime gameTime)
            {
                MouseState mouse = GameInput._currentMouseState;
                Vector2 boxPos = new Vector2(_boxRect.X, _boxRect.Y);
                // The mouse position is made relative to the box, because PanelBox works in the
                // box's own coordinates.
                float localX = mouse.X - boxPos.X;
                float localY = mouse.Y - boxPos.Y;
                // A press goes to the PanelBox only over one of its buttons, but a release is
                // always passed on.
                if (GameInput.LeftPressed() && _panelBox.IsButtonAtPoint(localX, localY))
                {
                    _panelBox.MousePressed(localX, localY);
                }
                else if (GameInput.LeftReleased())
                {
                    _panelBox.MouseReleased();
                }
                // Any upward wheel change scrolls up by 20 and any downward change scrolls down by
                // 20, whatever its size, and only while the mouse is over the box.
                int scroll = mouse.ScrollWheelValue - GameInput._oldMouseState.ScrollWheelValue;
                if (scroll != 0 && IsMouseInBox())
                {
                    if (scroll > 0) _panelBox.ScrollUp(20); else _panelBox.ScrollDown(20);
                }
                _panelBox.Update(gameTime, localX, localY, boxPos);

                if (IsMouseInBox())
                {
                    // Loops over a copy, so the loop isn't disturbed if the row list changes while
                    // an option reacts.
                    foreach (SettingPanel row in new List<SettingPanel>(_settingRows))
                    {
                        // Only rows wholly inside the box get input, so a row scrolled partly out
                        // of view can't be changed.
                        if (row.DrawPosition.Y >= _boxRect.Y && row.DrawPosition.Y + row.Height <= _boxRect.Bottom)
                        {
                            row._optionBox.Update(gameTime, row.DrawPosition, null);
                        }
                    }
                }

                // Escape leaves the screen before any button click in the same frame is handled.
                if (GameInput.KeyPressed(Keys.Escape))
                {
                    Back();
                    return;
                }
                if (GameInput.LeftPressed())
                {
                    Vector2 mousePos = new Vector2(mouse.X, mouse.Y);
                    foreach (StartMenuButton button in _buttons)
                    {
                        if (button._available && button.IsAtPoint(mousePos))
                        {
                            AudioHandler.PlaySoundFX("ui_click");
                            ButtonPressed(button._label);
                            // Returns straight after a press, because ButtonPressed can rebuild
                            // _buttons or leave the screen.
                            return;
                        }
                    }
                }
            }

            public virtual void Draw(SpriteBatch spriteBatch, GameTime gameTime)
            {
                spriteBatch.Begin();
                Vector2 titleSize = ContentHandler.SpriteFontLarge.MeasureString(_title);
                spriteBatch.DrawString(ContentHandler.SpriteFontLarge, _title, new Vector2((int)(SpaceGame.SCREEN_WIDTH / 2 - titleSize.X / 2), 50), Color.Cyan);
                spriteBatch.Draw(Graphics._whiteSquare, _boxRect, Color.Black * 0.5f);
                DrawButtons(spriteBatch, _buttons, gameTime);
                if (_message != null)
                {
                    // Messages wrap to the box width minus 20 on each side and are drawn 20 in
                    // from the box's top-left corner.
                    string wrapped = StringUtils.WrapText3(ContentHandler.SpriteFont, _message, _boxRect.Width - 40);
                    spriteBatch.DrawString(ContentHandler.SpriteFont, wrapped, new Vector2(_boxRect.X + 20, _boxRect.Y + 20), Color.Cyan);
                }
                DrawExtra(spriteBatch);
                spriteBatch.End();
                // The PanelBox is drawn after this batch ends, at the box's position on screen.
                _panelBox.Draw(spriteBatch, new Vector2(_boxRect.X, _boxRect.Y));
            }

            protected virtual void DrawExtra(SpriteBatch spriteBatch)
            {
            }
        }

        /// <summary>
        /// Character and world creation. The two text fields take typed characters; the rows pick
        /// the appearance and the world.
        /// </summary>
        private class NewGameMenu : SubMenu
        {
            private static readonly string[] FACES = { "1", "2", "3" };
            /// <summary>
            /// The chosen option indices look up these arrays, so their order has to match the
            /// labels built in Build. A null entry means no hair or no facial hair.
            /// </summary>
            private static readonly string[] HAIR_STYLES = { null, "hair_male_short", "hair_male_long", "hair_male_mohawk" };
            private static readonly string[] FACIAL_HAIR = { null, "facialhair_beard", "facialhair_goatee", "facialhair_mustache" };
            /// <summary>
            /// Indices match the World Type and World Size labels in Build.
            /// </summary>
            private static readonly MapGenType[] WORLD_TYPES = { MapGenType.STARTING_ASTEROID, MapGenType.NEW_EARTH, MapGenType.HEPHAESTUS };
            private static readonly MapSize[] WORLD_SIZES = { MapSize.SMALL, MapSize.MEDIUM, MapSize.LARGE, MapSize.SMALL_DEEP };

            private string _characterName = "Pioneer";
            private string _worldName = "New World";
            /// <summary>
            /// 0 is the character name field and 1 is the world name field. Tab flips between them.
            /// </summary>
            private int _editingField;
            private PlayerGender _gender;
            private SkinColor _skinColor = SkinColor.FAIR;
            private HairColor _hairColor = HairColor.BROWN;
            /// <summary>
            /// The starting selections are Short hair, Medium size and Light hostility.
            /// </summary>
            private int _face, _hairStyle = 1, _facialHair;
            private int _worldType, _worldSize = 1, _hostility = 1;
            private Rectangle _nameRect, _worldRect;

            public NewGameMenu(StartMenuState state) : base(state, "New Game")
            {
            }

            public override void Build()
            {
                base.Build();
                // The base box is shrunk by 90 at the top to make room for the two name fields,
                // which sit 90 and 45 above the new box, each 40 high. With the base box at 110,
                // the new box starts at 200, the name field at 110 and the world field at 155.
                CreateBox(new Rectangle(_boxRect.X, _boxRect.Y + 90, _boxRect.Width, _boxRect.Height - 90));
                _nameRect = new Rectangle(_boxRect.X, _boxRect.Y - 90, _boxRect.Width, 40);
                _worldRect = new Rectangle(_boxRect.X, _boxRect.Y - 45, _boxRect.Width, 40);
                // Each callback writes the index back to a field, and Build reads that field as
                // the starting selection after a rebuild. Indices are cast straight to the enums,
                // so option order has to follow the enum values.
                AddOption("Gender", Options("Male", "Female"), (int)_gender, i => _gender = (PlayerGender)i);
                AddOption("Skin Color", EnumNames(typeof(SkinColor)), (int)_skinColor, i => _skinColor = (SkinColor)i);
                AddOption("Hair Color", EnumNames(typeof(HairColor)), (int)_hairColor, i => _hairColor = (HairColor)i);
                AddOption("Hair Style", Options("Bald", "Short", "Long", "Mohawk"), _hairStyle, i => _hairStyle = i);
                AddOption("Face", Options("1", "2", "3"), _face, i => _face = i);
                AddOption("Facial Hair", Options("None", "Beard", "Goatee", "Mustache"), _facialHair, i => _facialHair = i);
                AddOption("World Type", Options("Asteroid Campaign", "New Earth", "Hephaestus"), _worldType, i => _worldType = i);
                AddOption("World Size", Options("Small", "Medium", "Large", "Small and Deep"), _worldSize, i => _worldSize = i);
                AddOption("Hostility", Options("None", "Light", "Medium", "Heavy"), _hostility, i => _hostility = i);
                AddBottomButtons("Back", "Create");
            }

            private static List<string> EnumNames(Type enumType)
            {
                List<string> names = new List<string>();
                foreach (string name in Enum.GetNames(enumType))
                {
                    // Keeps the first letter and lower-cases the rest, so an all-caps ABC becomes
                    // Abc.
                    names.Add(name.Substring(0, 1) + name.Substring(1).ToLowerInvariant());
                }
                return names;
            }

            public override void CharEntered(char character)
            {
                // Control characters are ignored here. Backspace and Tab are handled as keys in
                // Update.
                if (char.IsControl(character) || _editingField < 0)
                {
                    return;
                }
                // The character name takes any printable character, up to 20. The world name takes
                // only letters, digits, space, underscore and hyphen, up to 30.
                if (_editingField == 0 && _characterName.Length < 20) _characterName += character;
                if (_editingField == 1 && _worldName.Length < 30 && (char.IsLetterOrDigit(character) || character == ' ' || character == '_' || character == '-')) _worldName += character;
            }

            public override void Update(GameTime gameTime)
            {
                if (GameInput.LeftPressed())
                {
                    int mx = GameInput._currentMouseState.X, my = GameInput._currentMouseState.Y;
                    // Clicking a field gives it focus. Clicks anywhere else keep the current
                    // field.
                    if (_nameRect.Contains(mx, my)) _editingField = 0;
                    else if (_worldRect.Contains(mx, my)) _editingField = 1;
                }
                if (GameInput.KeyPressed(Keys.Back))
                {
                    if (_editingField == 0 && _characterName.Length > 0) _characterName = _characterName.Substring(0, _characterName.Length - 1);
                    if (_editingField == 1 && _worldName.Length > 0) _worldName = _worldName.Substring(0, _worldName.Length - 1);
                }
                if (GameInput.KeyPressed(Keys.Tab))
                {
                    _editingField = 1 - _editingField;
                }
                // base.Update runs last because it may leave the screen or start a game.
                base.Update(gameTime);
            }

            protected override void DrawExtra(SpriteBatch spriteBatch)
            {
                DrawField(spriteBatch, _nameRect, "Character Name: ", _characterName, _editingField == 0);
                DrawField(spriteBatch, _worldRect, "World Name: ", _worldName, _editingField == 1);
            }

            private static void DrawField(SpriteBatch spriteBatch, Rectangle rect, string label, string value, bool editing)
            {
                spriteBatch.Draw(Graphics._whiteSquare, rect, Color.Black * (editing ? 0.8f : 0.5f));
                // The caret blinks by the wall clock, showing in the first half of each second.
                string caret = editing && DateTime.Now.Millisecond < 500 ? "_" : "";
                spriteBatch.DrawString(ContentHandler.SpriteFontLarge, label + value + caret, new Vector2(rect.X + 10, rect.Y + 6), editing ? Color.White : Color.Cyan);
            }

            protected override void ButtonPressed(string label)
            {
                if (label == "Back")
                {
                    Back();
                    return;
                }
                // The trimmed name is both checked and used. The duplicate test ignores case, so
                // Mars and mars clash.
                string worldName = _worldName.Trim();
                if (worldName.Length == 0 || _characterName.Trim().Length == 0)
                {
                    _state.AddPopup(new PromptMenu("Your character and your world both need a name."));
                    return;
                }
                foreach (MapData existing in IOHandler.GetExistingMapsData())
                {
                    if (string.Equals(existing._mapName, worldName, StringComparison.OrdinalIgnoreCase))
                    {
                        _state.AddPopup(new PromptMenu("A world named \"" + worldName + "\" already exists."));
                        return;
                    }
                }
                StartNewGame(worldName);
            }

            private void StartNewGame(string worldName)
            {
                // The new player gets the next id from the settings counter and a fresh GUID.
                // IOHandler.UpdateSettings is called once the counter has been raised.
                PlayerEntity player = new PlayerEntity(0, 0, 37, 112);
                Settings.LastPlayerID++;
                player.PlayerId = Settings.LastPlayerID;
                player.PlayerUUID = Guid.NewGuid();
                player.Name = _characterName.Trim();
                player.ChangeGender(_gender);
                player.SetSkinColor(_skinColor);
                player.SetHairColor(_hairColor);
                player.SetFaceVariation(FACES[_face]);
                player.SetHairVariation(HAIR_STYLES[_hairStyle]);
                player.SetFacialHairVariation(FACIAL_HAIR[_facialHair]);
                IOHandler.UpdateSettings();

                SaveHandler.UniverseName = "sandbox";
                // The loading screen becomes the state, then _playerEntity is set, and only then
                // is the work queued, because the worker reads _playerEntity to place the player.
                MapLoadingState loadingState = new MapLoadingState(true);
                SpaceGame.SetState(loadingState);
                SpaceGame._playerEntity = player;
                loadingState.CreateNewMap(worldName, WORLD_SIZES[_worldSize], WORLD_TYPES[_worldType], _hostility, true);
            }
        }

        /// <summary>
        /// Lists the saved worlds; picking one loads it with the character saved on it.
        /// </summary>
        private class LoadGameMenu : SubMenu
        {
            private List<MapData> _maps;
            private int _page;
            /// <summary>
            /// Seven saved worlds per page, listed as buttons inside the box.
            /// </summary>
            private const int PER_PAGE = 7;

            public LoadGameMenu(StartMenuState state) : base(state, "Load Game")
            {
            }

            public override void Build()
            {
                base.Build();
                // Saves are read again on every Build, so the list is current after paging or a
                // resolution change.
                _maps = IOHandler.GetExistingMapsData();
                _message = _maps.Count == 0 ? "There are no saved worlds yet." : null;
                // Page p shows indices 7p to 7p+6. For example, with 10 worlds page 0 shows 0 to 6
                // with Next, and page 1 shows 7 to 9 with Previous.
                for (int i = _page * PER_PAGE; i < Math.Min(_maps.Count, (_page + 1) * PER_PAGE); i++)
                {
                    MapData map = _maps[i];
                    // World buttons start 20 inside the box and are 55 apart.
                    StartMenuButton button = CreateButton(map._mapName, new Vector2(SpaceGame.SCREEN_WIDTH / 2, _boxRect.Y + 20 + (i - _page * PER_PAGE) * 55));
                    _buttons.Add(button);
                }
                List<string> bottom = new List<string> { "Back" };
                if (_page > 0) bottom.Add("Previous");
                // Next appears only when a later page has worlds.
                if ((_page + 1) * PER_PAGE < _maps.Count) bottom.Add("Next");
                AddBottomButtons(bottom.ToArray());
            }

            protected override void ButtonPressed(string label)
            {
                switch (label)
                {
                    case "Back":
                        Back();
                        return;
                    case "Previous":
                        _page--;
                        Build();
                        return;
                    case "Next":
                        _page++;
                        Build();
                        return;
                }
                // Any label not handled above is a world name, looked up in the list Build read.
                MapData mapData = SaveHandler.GetMapDataByName(label, _maps);
                if (mapData == null)
                {
                    return;
                }
                // The universe is set first, so the player lookup that follows runs with this
                // world's universe.
                SaveHandler.UniverseName = mapData._universeName;
                PlayerEntity player = SaveHandler.RetrievePlayerEntity(SaveHandler.GetPlayerIdOnWorld(mapData));
                if (player == null)
                {
                    _state.AddPopup(new PromptMenu("No saved character was found. Start a new game to create one."));
                    return;
                }
                // Same order as a new game: the state switches and the player is set before the
                // loading work is queued.
                MapLoadingState loadingState = new MapLoadingState(true);
                SpaceGame.SetState(loadingState);
                SpaceGame._playerEntity = player;
                loadingState.LoadMap(mapData);
            }
        }

        /// <summary>
        /// Co-op runs over Steam: a friend's invite or Steam's Join Game reaches
        /// SteamNetworkClient.RichPresenceJoinRequested, which joins the host.
        /// </summary>
        private class JoinGameMenu : SubMenu
        {
            public JoinGameMenu(StartMenuState state) : base(state, "Join Game")
            {
            }

            public override void Build()
            {
                base.Build();
                if (!SteamHandler.Initialized)
                {
                    _message = "Co-op games are joined through Steam, and Steam is not running.";
                }
                else
                {
                    AddFriendPanels();
                    // The hint shows only when no friend panel was added.
                    if (_panelBox.Panels.Count == 0)
                    {
                        _message = "Accept a friend's invite in Steam, or use Join Game in the Steam friends list, to join their world.";
                    }
                }
                AddBottomButtons("Back");
            }

            /// <summary>
            /// One MultiplayerJoinPanel for each friend whose rich presence shows a world of this
            /// game (the Version key that SteamHandler sets while playing).
            /// </summary>
            private void AddFriendPanels()
            {
                // Only presence values starting with this prefix count, and the text after the
                // prefix is shown on the panel.
                string prefix = "Signs of Life,";
                // Taller rows for the friend panels, which carry an avatar.
                _panelBox.PanelHeight = 74;
                // Only immediate friends are scanned.
                int count = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
                for (int i = 0; i < count; i++)
                {
                    CSteamID friend = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
                    string version = SteamFriends.GetFriendRichPresence(friend, "Version");
                    if (version != null && version.StartsWith(prefix))
                    {
                        _panelBox.AddPanel(SteamFriends.GetFriendPersonaName(friend), ContentHandler.SpriteFont, GetAvatar(friend), version.Substring(prefix.Length), friend);
                    }
                }
            }

            private static Texture2D GetAvatar(CSteamID friend)
            {
                int image = SteamFriends.GetMediumFriendAvatar(friend);
                uint width, height;
                // A handle of zero or less, or an image whose size can't be read, gives no avatar,
                // and the panel gets null.
                if (image <= 0 || !SteamUtils.GetImageSize(image, out width, out height))
                {
                    return null;
                }
                // RGBA takes 4 bytes per pixel, so a 64x64 image needs 16384 bytes.
                byte[] rgba = new byte[width * height * 4];
                if (!SteamUtils.GetImageRGBA(image, rgba, rgba.Length))
                {
                    return null;
                }
                Texture2D texture = new Texture2D(SpaceGame.GetGraphicsDevice(), (int)width, (int)height);
                // The bytes go straight into the texture's default Color format, which is also 4
                // bytes per pixel in RGBA order.
                texture.SetData(rgba);
                return texture;
            }

            protected override void ButtonPressed(string label)
            {
                // Back is the only bottom button on this screen.
                Back();
            }
        }

        /// <summary>
        /// Video, audio, gameplay and control settings. Every change is applied at once and saved
        /// through IOHandler.
        /// </summary>
        private class SettingsMenu : SubMenu
        {
            private static readonly Point[] RESOLUTIONS = { new Point(1280, 720), new Point(1366, 768), new Point(1600, 900), new Point(1920, 1080), new Point(2560, 1440), new Point(3840, 2160) };
            /// <summary>
            /// Holds only the resolutions actually offered, so an option index maps back to its
            /// size.
            /// </summary>
            private List<Point> _resolutions = new List<Point>();
            /// <summary>
            /// _controls switches Build between the settings rows and the key binding list.
            /// _rebinding is the action waiting for input, or NULL when none is.
            /// </summary>
            private bool _controls;
            private BindableAction _rebinding = BindableAction.NULL;

            public SettingsMenu(StartMenuState state) : base(state, "Settings")
            {
            }

            private static List<string> OffOn()
            {
                return Options("Off", "On");
            }

            private static void Save()
            {
                IOHandler.UpdateSettings();
            }

            private static void ApplyRender()
            {
                // Render changes take effect at once through SetRenderSettings, then are saved.
                SpaceGame.GetInstance().SetRenderSettings(Settings.ResolutionX, Settings.ResolutionY, Settings.ScreenModeIndex, Settings.AntiAliasingIndex);
                Save();
            }

            public override void Build()
            {
                base.Build();
                if (_controls)
                {
                    BuildControls();
                    return;
                }
                _resolutions.Clear();
                List<string> resolutionNames = new List<string>();
                int monitorWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
                int monitorHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
                int current = 0;
                foreach (Point res in RESOLUTIONS)
                {
                    // Resolutions bigger than the current display mode are left out, but the first
                    // is always kept so the list is never empty. On a 1600x900 display the list is
                    // 1280x720, 1366x768 and 1600x900.
                    if ((res.X <= monitorWidth && res.Y <= monitorHeight) || _resolutions.Count == 0)
                    {
                        // When the saved resolution isn't offered, current stays 0 and the first
                        // entry shows as selected.
                        if (res.X == Settings.ResolutionX && res.Y == Settings.ResolutionY) current = _resolutions.Count;
                        _resolutions.Add(res);
                        resolutionNames.Add(res.X + " x " + res.Y);
                    }
                }
                // The callback reads _resolutions when the choice changes, so it uses the list
                // this Build made.
                AddOption("Resolution", resolutionNames, current, i => { Settings.ResolutionX = _resolutions[i].X; Settings.ResolutionY = _resolutions[i].Y; ApplyRender(); });
                AddOption("Screen Mode", Options("Windowed", "Fullscreen", "Borderless"), Settings.ScreenModeIndex, i => { Settings.ScreenModeIndex = i; ApplyRender(); });
                AddOption("Anti-Aliasing", OffOn(), Settings.AntiAliasingIndex, i => { Settings.AntiAliasingIndex = i; ApplyRender(); });
                AddOption("VSync", OffOn(), Settings.VSync, i => { Settings.VSync = i; ApplyRender(); });
                AddOption("Shadow Quality", Options("Low", "High"), Settings.ShadowQualityIndex, i => { Settings.ShadowQualityIndex = i; SpaceGame.SetShadowQuality(i); Save(); });
                // Music has twelve steps, 0 to 11, scaled to 0 to 1, so 8 gives about 0.73. Sound
                // has six steps, divided by 5.
                AddOption("Music Volume", Range(0, 11), Settings.MusicVolume, i => { Settings.MusicVolume = i; AudioHandler.SetMusicVolume(i / 11f); Save(); });
                AddOption("Sound Volume", Range(0, 5), Settings.SoundFXVolume, i => { Settings.SoundFXVolume = i; AudioHandler.SetCategoryVolume("Default", i / 5f); Save(); });
                // Indices 0, 1 and 2 make the small, medium and large font the basic font.
                AddOption("Font Size", Options("Small", "Medium", "Large"), Settings.SpriteFontSize, i => { Settings.SpriteFontSize = i; ContentHandler.SetBasicFont(i == 0 ? ContentHandler.SpriteFontSmall : (i == 1 ? ContentHandler.SpriteFontMedium : ContentHandler.SpriteFontLarge)); Save(); });
                AddOption("Tooltips", OffOn(), Settings.TooltipsActive, i => { Settings.TooltipsActive = i; Save(); });
                AddOption("Auto Pickup", OffOn(), Settings.AutoPickup, i => { Settings.AutoPickup = i; Save(); });
                AddOption("Holster to Pick Up Items", OffOn(), Settings.HolsterToPickupItems, i => { Settings.HolsterToPickupItems = i; Save(); });
                AddOption("Dodge", Options("Double Tap", "Run + Double Tap", "Dodge Key"), Settings.DodgeType, i => { Settings.DodgeType = i; Save(); });
                AddOption("Auto Run", OffOn(), Settings.AutoRun, i => { Settings.AutoRun = i; Save(); });
                AddOption("Minimap", Options("Overlay", "Window"), Settings.MinimapType, i => { Settings.MinimapType = i; Save(); });
                AddOption("Edge Peek", OffOn(), Settings.EdgePeek, i => { Settings.EdgePeek = i; Save(); });
                AddOption("Simple Parallax", OffOn(), Settings.SimpleParallax, i => { Settings.SimpleParallax = i; Save(); });
                AddOption("Automatic Hotbar", OffOn(), Settings.AutomaticSlots, i => { Settings.AutomaticSlots = i; Save(); });
                AddOption("Instant Block Placement", OffOn(), Settings.InstantBlockPlacement, i => { Settings.InstantBlockPlacement = i; Save(); });
                // The labels read On then Off because the stored value is PreventFriendlyFire.
                // Index 0 shows friendly fire as on, and index 1 prevents it.
                AddOption("Friendly Fire", Options("On", "Off"), Settings.PreventFriendlyFire, i => { Settings.PreventFriendlyFire = i; Save(); });
                AddOption("Energy Weapons Break Blocks", OffOn(), Settings.EnergyWeaponsBreakBlocks, i => { Settings.EnergyWeaponsBreakBlocks = i; Save(); });
                AddOption("New Recipe Notifications", OffOn(), Settings.NewRecipeNotifications, i => { Settings.NewRecipeNotifications = i; Save(); });
                AddOption("Allow Multiplayer", OffOn(), Settings.AllowMultiplayer, i => { Settings.AllowMultiplayer = i; Save(); });
                AddOption("Allow Cheats", OffOn(), Settings.AllowCheats, i => { Settings.AllowCheats = i; Save(); });
                AddBottomButtons("Back", "Controls");
            }

            /// <summary>
            /// One button per action; clicking it waits for the next key or mouse button.
            /// </summary>
            private void BuildControls()
            {
                _title = "Controls";
                int column = 0, row = 0;
                // Rows are 26 apart inside 10 pixels of padding, and actions fill each column from
                // top to bottom. For example, a 440-high box holds 16 rows, so 40 actions take 3
                // columns, each 253 wide in a 760-wide box.
                int rowsPerColumn = Math.Max(1, (_boxRect.Height - 20) / 26);
                List<BindableAction> actions = new List<BindableAction>(KeyBindingsHandler.GetBoundActions());
                // Sorted by enum value, so the order stays the same across rebuilds.
                actions.Sort();
                int columns = (actions.Count + rowsPerColumn - 1) / rowsPerColumn;
                int columnWidth = _boxRect.Width / Math.Max(columns, 1);
                foreach (BindableAction action in actions)
                {
                    // The action waiting for input shows ... in place of its binding.
                    string label = KeyBindingsHandler.GetActionName(action) + ": " + (_rebinding == action ? "..." : KeyBindingsHandler.GetBoundString(action));
                    Vector2 size = ContentHandler.SpriteFont.MeasureString(label);
                    // These buttons go into _controlButtons, not _buttons, so SubMenu.Update
                    // doesn't treat them as bottom buttons. DrawExtra draws them instead.
                    StartMenuButton button = new StartMenuButton(label, size, new Vector2(_boxRect.X + 10 + column * columnWidth, _boxRect.Y + 10 + row * 26), new Rectangle(0, 0, (int)size.X, (int)size.Y));
                    _controlButtons[button] = action;
                    row++;
                    if (row >= rowsPerColumn)
                    {
                        row = 0;
                        column++;
                    }
                }
                AddBottomButtons("Back", "Defaults");
            }

            private Dictionary<StartMenuButton, BindableAction> _controlButtons = new Dictionary<StartMenuButton, BindableAction>();

            public override void Update(GameTime gameTime)
            {
                // While a binding is awaited, all input goes to UpdateRebinding, and the rest of
                // the screen, Escape included, is skipped.
                if (_controls && _rebinding != BindableAction.NULL)
                {
                    UpdateRebinding();
                    return;
                }
                if (_controls && GameInput.LeftPressed())
                {
                    Vector2 mouse = new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
                    foreach (KeyValuePair<StartMenuButton, BindableAction> pair in _controlButtons)
                    {
                        if (pair.Key.IsAtPoint(mouse))
                        {
                            // A click starts rebinding that action and rebuilds the list, so its
                            // label shows ...
                            _rebinding = pair.Value;
                            RebuildControls();
                            return;
                        }
                    }
                }
                base.Update(gameTime);
            }

            private void RebuildControls()
            {
                // Build only adds to _controlButtons, so the old entries are removed first.
                _controlButtons.Clear();
                Build();
            }

            private void UpdateRebinding()
            {
                Keys[] keys = GameInput._currentKeyboardState.GetPressedKeys();
                foreach (Keys key in keys)
                {
                    // Only a key that went down this frame counts.
                    if (!GameInput._oldKeyboardState.IsKeyDown(key))
                    {
                        // Escape cancels the rebinding and leaves the binding unchanged.
                        if (key != Keys.Escape)
                        {
                            KeyBindingsHandler.Rebind(_rebinding, key);
                        }
                        _rebinding = BindableAction.NULL;
                        RebuildControls();
                        return;
                    }
                }
                MouseState mouse = GameInput._currentMouseState, old = GameInput._oldMouseState;
                MouseBind bind = MouseBind.NULL;
                // Checks left, right, middle, the two extra buttons, then wheel up and down, and
                // the first new input wins. The left button still held from the click that started
                // rebinding isn't new, so binding it needs a fresh press.
                if (mouse.LeftButton == ButtonState.Pressed && old.LeftButton != ButtonState.Pressed) bind = MouseBind.LEFT;
                else if (mouse.RightButton == ButtonState.Pressed && old.RightButton != ButtonState.Pressed) bind = MouseBind.RIGHT;
                else if (mouse.MiddleButton == ButtonState.Pressed && old.MiddleButton != ButtonState.Pressed) bind = MouseBind.MIDDLE;
                else if (mouse.XButton1 == ButtonState.Pressed && old.XButton1 != ButtonState.Pressed) bind = MouseBind.MB3;
                else if (mouse.XButton2 == ButtonState.Pressed && old.XButton2 != ButtonState.Pressed) bind = MouseBind.MB4;
                else if (mouse.ScrollWheelValue > old.ScrollWheelValue) bind = MouseBind.SCROLL_UP;
                else if (mouse.ScrollWheelValue < old.ScrollWheelValue) bind = MouseBind.SCROLL_DOWN;
                if (bind != MouseBind.NULL)
                {
                    KeyBindingsHandler.Rebind(_rebinding, bind);
                    _rebinding = BindableAction.NULL;
                    RebuildControls();
                }
            }

            protected override void DrawExtra(SpriteBatch spriteBatch)
            {
                if (!_controls)
                {
                    return;
                }
                Vector2 mouse = new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
                foreach (KeyValuePair<StartMenuButton, BindableAction> pair in _controlButtons)
                {
                    // Yellow marks the action waiting for input, white the entry under the cursor,
                    // and cyan the rest.
                    Color color = pair.Value == _rebinding ? Color.Yellow : (pair.Key.IsAtPoint(mouse) ? Color.White : Color.Cyan);
                    spriteBatch.DrawString(ContentHandler.SpriteFont, pair.Key._label, pair.Key._position, color);
                }
            }

            protected override void ButtonPressed(string label)
            {
                switch (label)
                {
                    case "Back":
                        if (_controls)
                        {
                            // Back from the control list returns to the settings rows rather than
                            // the main menu.
                            _controls = false;
                            _title = "Settings";
                            RebuildControls();
                        }
                        else
                        {
                            Back();
                        }
                        break;
                    case "Controls":
                        _controls = true;
                        RebuildControls();
                        break;
                    case "Defaults":
                        // Defaults are applied and saved at once, then the list is rebuilt to show
                        // them.
                        KeyBindingsHandler.SetDefaults();
                        KeyBindingsHandler.Save();
                        RebuildControls();
                        break;
                }
            }
        }
    }
}
