/*
 * Runs the MonoGame game loop and serves as a static hub for shared game state, such as screen
 * size, the current map, the player, the HUD and the graphics device manager. The constructor sets
 * up the graphics device at 1280x720 and routes device events to the active State. Initialize
 * switches to a LaunchLoadState, and the public RetrieveSettings, PostLaunch and NewLoadContent
 * steps load settings, content and config. Update, Draw and resolution changes are passed to the
 * one current State, which SetState swaps through a fixed End, Dispose, Initialize, LoadContent,
 * Start order. MyContentManager caches only some assets by name and reads the rest fresh on every
 * call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoGame;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime;
using System.Threading;
using SignsOfLife.Audio;
using SignsOfLife.Camera;
using SignsOfLife.Crafting;
using SignsOfLife.Entities;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.States;
using SignsOfLife.Steam;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using NLua;
using SignsOfLife.Tiles;

namespace SignsOfLife
{
    internal class SpaceGame : Game
    {
        public static string VERSION_STRING = "0.22.18";
        public static string SERVER_VERSION_STRING = "0.22.18";
        private static GraphicsDeviceManager _graphicsDeviceManager;
        public static Hud _hud;
        public static Map _map;
        public static PlayerEntity _playerEntity;
        public static PlayerEntity _tempPlayerEntity;
        private static bool _gameRunning = false;
        public static bool DEBUGCLEAN = false;
        public static int SCREEN_WIDTH = 1280;
        public static int SCREEN_HEIGHT = 720;
        private const int DEFAULT_SCREEN_WIDTH = 1280;
        private const int DEFAULT_SCREEN_HEIGHT = 720;
        public const int MAX_RESOLUTION_WIDTH = 2147483647;
        public const int MAX_RESOLUTION_HEIGHT = 2147483647;
        public const int MIN_RESOLUTION_WITHOUT_MODIFYING_UI_WIDTH = 1280;
        public const int MIN_RESOLUTION_WITHOUT_MODIFYING_UI_HEIGHT = 720;
        /// <summary>
        /// These are computed once at type load from the initial size (1280 / 2 = 640, 720 / 2 =
        /// 360). Every method here that changes SCREEN_WIDTH or SCREEN_HEIGHT recomputes them, and
        /// any other code that changes those sizes has to do the same.
        /// </summary>
        public static int SCREEN_HALF_WIDTH = SCREEN_WIDTH / 2;
        public static int SCREEN_HALF_HEIGHT = SCREEN_HEIGHT / 2;
        public static bool _serverPaused = false;
        public static bool _paused = false;
        public static bool _inGameMenuOpen = false;
        public static bool _overrideLight = false;
        public static float _overrideLightPercent = 0;
        public static float _atmosphericAlpha = 1;
        /// <summary>
        /// This scales game time through the TimeMod property and starts at 1.
        /// </summary>
        private static float _timeMod = 1;
        public static bool AUDIO_ENABLED = true;
        public static bool MUSIC_PROBLEM_DETECTED = false;
        public static Exception DEBUG_EXCEPTION = null;
        /// <summary>
        /// This is set in the constructor. QuitGame, HasFocus, SetContent and GetInstance
        /// dereference it, so they need a constructed game first.
        /// </summary>
        private static SpaceGame _instance;
        public static bool WaterEnabled = false;
        public static CargoHoldContainer _bank;
        public static CreativeContainer _creativeContainer;
        public static DepthStencilState _gumpDepthState = DepthStencilState.None;
        private static TimingProfiler _timingProfiler = new TimingProfiler();

        public static GameTime _curGameTime;
        public static long _curTime;
        public static long _ticks;
        /// <summary>
        /// This is the single active state. Update, Draw, device reset events, resolution changes
        /// and exit are each passed to it when it is non-null.
        /// </summary>
        private static State _curState;
        private AudioHandler _audioHandler;
        public static Tile DummyTile = new Tile();
        public static bool ShouldDraw { get; set; }
        private static bool _firstTimeCursorFail = false;
        public static CursorType CurCursorType = CursorType.NULL;
        private static bool _shouldDraw;
        private static bool _windowIsMinimized;
        private static bool _windowIsMaximized;
        public static Lua MainLuaState;
        private bool _drawnOnce;

        /// <summary>
        /// This buffer is reused by GetAllPlayers. Each call clears and refills it, so a list a
        /// caller got earlier changes on the next call.
        /// </summary>
        private static List<PlayerEntity> _allPlayerList = new List<PlayerEntity>();
        public static bool Initialized = false;
        /// <summary>
        /// This guards NewLoadContent so the config and recipe loading runs only on the first call.
        /// </summary>
        private static bool _ranOnce = false;

        /// <summary>
        /// The order here matters: tile and Steam setup come first, then culture, then the graphics
        /// device manager, which MonoGame requires to be created in the Game constructor.
        /// </summary>
        public SpaceGame()
        {
            Tile.Init();
            Logger.WriteLine("Enter Constructor");
            SteamHandler.Init();
            // The invariant culture makes number and date formatting on this thread independent of
            // the system locale. Other entry points that may run on other threads set it again.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            _instance = this;
            #region Graphics Init
            Logger.WriteLine("Create GDM");
            _graphicsDeviceManager = new GraphicsDeviceManager(this);
            // Each of the three device events only logs, and for resetting and reset it also
            // forwards to the current state when there is one.
            _graphicsDeviceManager.DeviceResetting += new System.EventHandler<EventArgs>(GraphicsDevice_DeviceResetting);
            _graphicsDeviceManager.DeviceReset += new System.EventHandler<EventArgs>(GraphicsDevice_DeviceReset);
            _graphicsDeviceManager.DeviceDisposing += new System.EventHandler<EventArgs>(GraphicsDevice_DeviceDisposing);
            Logger.WriteLine("Create ContentManager");
            // This replaces the default content manager, using the same service provider and the
            // "Content" root.
            Content = new ThreadSafeContentManager(Content.ServiceProvider, "Content");
            Logger.WriteLine("Initialize Graphics.");
            int monitorWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            int monitorHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            // The back buffer starts at the default 1280x720. SetRenderSettings later applies the
            // saved resolution and screen mode.
            _graphicsDeviceManager.PreferredBackBufferWidth = SCREEN_WIDTH;
            _graphicsDeviceManager.PreferredBackBufferHeight = SCREEN_HEIGHT;
            // Multisampling follows the saved anti-aliasing choice (SetRenderSettings); the device
            // is created without it, since some displays (a virtual frame buffer) offer no
            // multisampled surface and the device could not be created at all.
            _graphicsDeviceManager.PreferMultiSampling = false;
            _graphicsDeviceManager.IsFullScreen = false;
            _graphicsDeviceManager.SynchronizeWithVerticalRetrace = true;
            // The preferred values above take effect only once ApplyChanges commits them.
            _graphicsDeviceManager.ApplyChanges();

            Logger.WriteLine("Graphics Settings applied.");
            Settings.InventoryScale = 2;
            #endregion

            Logger.WriteLine("Version: " + VERSION_STRING);

            // This raises only the thread that constructs the game.
            System.Threading.Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
        }

        /// <summary>
        /// This builds a new rectangle from the current screen size on each call, so it follows any
        /// resolution change.
        /// </summary>
        public static Rectangle GetScreenRect()
        {
            return new Rectangle(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
        }

        private void GraphicsDevice_DeviceDisposing(object sender, EventArgs e)
        {
            Logger.WriteLine("Graphics Device Disposing");
        }

        private void GraphicsDevice_DeviceResetting(object sender, EventArgs e)
        {
            Logger.WriteLine("Graphics Device Resetting");
            if (_curState != null)
            {
                _curState.GraphicsDevice_DeviceResetting();
            }
        }

        private void GraphicsDevice_DeviceReset(object sender, EventArgs e)
        {
            Logger.Echo("Graphics Device Reset");
            Logger.WriteLine("Graphics Device Reset");
            if (_curState != null)
            {
                _curState.GraphicsDevice_DeviceReset();
            }
        }

        public static List<PlayerEntity> GetAllPlayers()
        {
            _allPlayerList.Clear();
            // This requires _map to be set. With no map loaded, the call fails instead of
            // returning an empty list.
            _allPlayerList.AddRange(_map.Players);

            return _allPlayerList;
        }

        /// <summary>
        /// This acts only when the type changes, so calling it twice with TARGET loads the cursor
        /// once. NULL and DEFAULT share the default image. For an unlisted enum value,
        /// CurCursorType is still updated but the mouse cursor is left as it was.
        /// </summary>
        public static void SetCursor(CursorType cursorType)
        {
            if (CurCursorType != cursorType)
            {
                CurCursorType = cursorType;

                string cursorString = null;
                switch (cursorType)
                {
                    case CursorType.NULL:
                    case CursorType.DEFAULT:
                        cursorString = "Cursors/cursor_default";
                        break;
                    case CursorType.TARGET:
                        cursorString = "Cursors/cursor_target";
                        break;
                    case CursorType.CONTAINER:
                        cursorString = "Cursors/openCursor";
                        break;
                    case CursorType.USE:
                        cursorString = @"Cursors/useCursor";
                        break;
                    case CursorType.EQUIP_ARMOR:
                        cursorString = @"Cursors/equipCursor";
                        break;
                    case CursorType.AGIS:
                        cursorString = @"Cursors/agisCursor";
                        break;
                }

                if (cursorString != null)
                {
                    Microsoft.Xna.Framework.Input.Mouse.SetCursor(ContentHandler.GetMouseCursor(cursorString));
                }
            }
        }

        /// <summary>
        /// This returns null unless a state exists and it is a GameState.
        /// </summary>
        public static Camera2D GetCamera()
        {
            if (_curState != null)
            {
                GameState gState = _curState as GameState;

                if (gState != null)
                {
                    return gState.GetCamera();
                }
            }

            return null;
        }

        /// <summary>
        /// base.Initialize runs first; MonoGame calls LoadContent from it, and that is empty here.
        /// Basic content, math tables, item data and the workshop directory are then set up before
        /// the launch state starts, through the full SetState lifecycle.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            ContentHandler.BasicInitialize(Content);
            SignsOfLife.Utils.MathUtils.Initialize();
            SignsOfLife.Entities.Items.InventoryItemHandler.Initialize();
            IOHandler.EnsureWorkshopDirectoryExists();

            SetState(new LaunchLoadState(this));
        }

        public static TimingProfiler GetTimingProfiler()
        {
            return _timingProfiler;
        }

        /// <summary>
        /// This resets the thread culture for the thread it runs on. It then initializes IOHandler
        /// and checks the saved resolution against the monitor's current display mode.
        /// </summary>
        public void RetrieveSettings()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            //Init IOHandler
            IOHandler.Initialize();
            Logger.WriteLine("Initialized IO");


            int monitorWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            int monitorHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;

            // If the saved size is larger than the monitor in either axis, both axes are reset to
            // the monitor size. For example, 2560x1440 on a 1920x1080 display becomes 1920x1080.
            // Screen mode 1 is then stored, which SetRenderSettings treats as fullscreen, and the
            // corrected settings are written back.
            if (Settings.ResolutionX > MAX_RESOLUTION_WIDTH ||
                Settings.ResolutionY > MAX_RESOLUTION_HEIGHT ||
                Settings.ResolutionX > monitorWidth ||
                Settings.ResolutionY > monitorHeight)
            {
                Settings.ResolutionX = monitorWidth;
                Settings.ResolutionY = monitorHeight;

                if (Settings.ResolutionX > MAX_RESOLUTION_WIDTH)
                {
                    Settings.ResolutionX = MAX_RESOLUTION_WIDTH;
                }
                if (Settings.ResolutionY > MAX_RESOLUTION_HEIGHT)
                {
                    Settings.ResolutionY = MAX_RESOLUTION_HEIGHT;
                }

                Settings.ResolutionY = monitorHeight;
                Settings.ScreenModeIndex = 1;
                IOHandler.UpdateSettings();
            }
        }

        /// <summary>
        /// The Object parameter fits the thread-pool WaitCallback signature, which is why culture
        /// is set again here. Progress for each step is reported on the "initContent" loading line,
        /// and Initialized becomes true only after every step returns.
        /// </summary>
        public void PostLaunch(Object stateInfo)
        {

            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            LaunchLoadState.AddLoadingTextLine("Loading Game Content", "initContent", true);

            Logger.WriteLine("Loading Game Content");

            KeyBindingsHandler.Initialize();
            Logger.WriteLine("Initialized Key Binding Handler");

            LaunchLoadState.SetLoadingTextLinePercent("initContent", 1);

            GeomUtils.Initialize();
            Logger.WriteLine("Initialized Utils");

            // Audio is set up before ContentHandler.Initialize and before NewLoadContent, and
            // NewLoadContent calls AudioHandler.LoadContent.
            _audioHandler = new AudioHandler();
            _audioHandler.Initialize();
            Logger.WriteLine("Initialized Audio");

            ContentHandler.Initialize(Content.RootDirectory, Content);
            LaunchLoadState.SetLoadingTextLinePercent("initContent", 5);
            Logger.WriteLine("Initialized ContentHandler");

            // A font size setting of 0 picks the small font and 1 picks the medium font. Any other
            // value, such as 2 or -1, falls through to the large font.
            if (Settings.SpriteFontSize == 0)
            {
                ContentHandler.SetBasicFont(ContentHandler.SpriteFontSmall);
            }
            else if (Settings.SpriteFontSize == 1)
            {
                ContentHandler.SetBasicFont(ContentHandler.SpriteFontMedium);
            }
            else
            {
                ContentHandler.SetBasicFont(ContentHandler.SpriteFontLarge);
            }

            NewHUD.Initialize();
            XenoidWiringUtils.Initialize();
            LaunchLoadState.SetLoadingTextLinePercent("initContent", 10);

            ParticleHandler.Initialize(_graphicsDeviceManager, Content);
            LaunchLoadState.SetLoadingTextLinePercent("initContent", 20);

            // This receives the device that the graphics device manager created.
            Graphics.Initialize(GraphicsDevice);
            LaunchLoadState.SetLoadingTextLinePercent("initContent", 30);
            Logger.WriteLine("Initialized Graphics");

            // EventInput is tied to this window.
            EventInput.Initialize(Window);

            IsMouseVisible = true;

            LaunchLoadState.SetLoadingTextLinePercent("initContent", 40);

            // Config and recipes are loaded here. Only the first call does any work; later calls
            // just log.
            NewLoadContent();
            LaunchLoadState.SetLoadingTextLinePercent("initContent", 100);

            LaunchLoadState.SetLoadingTextLinePercent("initContent", 80);

            // The volumes are scaled by these divisors. A sound setting of 5 gives 1.0 and a music
            // setting of 11 gives 1.0.
            AudioHandler.SetCategoryVolume("Default", (Settings.SoundFXVolume / 5f));
            AudioHandler.SetMusicVolume((Settings.MusicVolume / 11f));

            LaunchLoadState.SetLoadingTextLinePercent("initContent", 90);

            Initialized = true;
        }

        /// <summary>
        /// The mouse is bound to this window's handle before the cursor is set. CurCursorType
        /// starts as NULL, so this call with DEFAULT does change the type and loads the default
        /// cursor image.
        /// </summary>
        public void PostInitialize()
        {
            Microsoft.Xna.Framework.Input.Mouse.WindowHandle = Window.Handle;
            SetCursor(CursorType.DEFAULT);
        }

        public void SetBorderless(bool borderless)
        {
            Window.IsBorderless = borderless;
        }

        /// <summary>
        /// The static sizes, the player's screen bounds and the back buffer are staged first.
        /// Borderless mode is then chosen from the stored Settings.ScreenModeIndex, not from the
        /// parameter. Fullscreen, multisampling and vsync are set next, all applied by a single
        /// ApplyChanges, and only after that are the state and Graphics told the new size.
        /// </summary>
        public void SetRenderSettings(int resX, int resY, int screenModeIndex, int antiAliasingIndex)
        {
            Logger.WriteLine("Setting render settings, NativeRes:" + _graphicsDeviceManager.GraphicsDevice.DisplayMode.Width + "x" + _graphicsDeviceManager.GraphicsDevice.DisplayMode.Height);
            SCREEN_WIDTH = resX;
            SCREEN_HALF_WIDTH = SCREEN_WIDTH / 2;
            SCREEN_HEIGHT = resY;
            SCREEN_HALF_HEIGHT = SCREEN_HEIGHT / 2;

            if (_playerEntity != null)
            {
                _playerEntity.ScreenBounds.Width = SCREEN_WIDTH;
                _playerEntity.ScreenBounds.Height = SCREEN_HEIGHT;
            }

            _graphicsDeviceManager.PreferredBackBufferWidth = SCREEN_WIDTH;
            _graphicsDeviceManager.PreferredBackBufferHeight = SCREEN_HEIGHT;

            // Mode 2 gives a borderless window moved to the top-left corner. Every other mode
            // clears the borderless flag.
            if (Settings.ScreenModeIndex == 2)
            {
                SetBorderless(true);
                Window.Position = Point.Zero;
            }
            else
            {
                SetBorderless(false);
            }

            // Modes 0 and 2 are windowed and 1 is fullscreen. Any other index leaves IsFullScreen
            // as it was.
            switch (screenModeIndex)
            {
                case 0:
                case 2:
                    _graphicsDeviceManager.IsFullScreen = false;
                    break;
                case 1:
                    _graphicsDeviceManager.IsFullScreen = true;
                    break;
            }
            // Index 0 disables multisampling and 1 enables it. Other values keep the current
            // preference.
            switch (antiAliasingIndex)
            {
                case 0:
                    _graphicsDeviceManager.PreferMultiSampling = false;
                    break;
                case 1:
                    _graphicsDeviceManager.PreferMultiSampling = true;
                    break;
            }
            // Only a VSync setting of exactly 1 turns vertical sync on. Every other value turns it
            // off.
            if (Settings.VSync == 1)
            {
                _graphicsDeviceManager.SynchronizeWithVerticalRetrace = true;
            }
            else
            {
                _graphicsDeviceManager.SynchronizeWithVerticalRetrace = false;
            }

            _graphicsDeviceManager.ApplyChanges();

            if (_curState != null)
            {
                _curState.ChangeResolution(resX, resY);
            }
            Graphics.ChangeResolution(resX, resY);
            Logger.WriteLine("Changes applied, GameRes: " + resX + "x" + resY);
        }

        /// <summary>
        /// This is left empty because content is loaded later through PostLaunch and
        /// NewLoadContent.
        /// </summary>
        protected override void LoadContent()
        {
        }

        public void NewLoadContent()
        {
            Logger.WriteLine("Main LoadData");
            if (_ranOnce == false)
            {
                _ranOnce = true;
                Config.LoadData(Content);
                Hud._allRecipes = Config.GetRecipes();
                // Recipes are indexed by name, and the first recipe with a given name wins. Later
                // duplicates stay in _allRecipes but cannot be found through the dictionary.
                Hud._recipeByNameDict = new Dictionary<string, Recipe>();

                foreach (Recipe recipe in Hud._allRecipes)
                {
                    if (!Hud._recipeByNameDict.ContainsKey(recipe.Name))
                    {
                        Hud._recipeByNameDict.Add(recipe.Name, recipe);
                    }
                }

                AudioHandler.LoadContent();
            }
        }

        protected override void Update(GameTime gameTime)
        {
            // A stored exception is rethrown here so it surfaces on the game loop thread.
            if (DEBUG_EXCEPTION != null)
            {
                throw DEBUG_EXCEPTION;
            }
            GetTimingProfiler().StartTiming("Total Update", "Misc");
            _curGameTime = gameTime;
            // Both values come from local wall-clock time and are refreshed once per frame, before
            // the state updates.
            _curTime = DateTime.Now.ToFileTime();
            _ticks = DateTime.Now.Ticks;

            if (_curState != null)
            {
                _curState.Update(gameTime);
            }

            // This is cleared after the state's update, so Draw begins each frame with it false
            // unless something sets it during drawing.
            _overrideLight = false;

            // The mouse pointer is hidden only while in a GameState with crosshairs in use. Every
            // other state or case shows it.
            if (_curState is GameState)
            {
                if (NewHUD.UsingCrosshairs)
                {
                    IsMouseVisible = false;
                }
                else
                {
                    IsMouseVisible = true;
                }
            }
            else
            {
                IsMouseVisible = true;
            }

            GetTimingProfiler().FinishTiming("Total Update");
        }

        /// <summary>
        /// This stores whether the frame will be drawn. When it is false, MonoGame skips Draw and
        /// EndDraw for that frame.
        /// </summary>
        protected override bool BeginDraw()
        {
            ShouldDraw = base.BeginDraw();
            return ShouldDraw;
        }
        /// <summary>
        /// Timing is recorded only when there is a state to draw.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            if (_curState != null)
            {
                GetTimingProfiler().StartTiming("Total Draw", "Misc");
                _curState.Draw(gameTime);
                GetTimingProfiler().FinishTiming("Total Draw");
            }
        }

        protected override void UnloadContent()
        {
            Logger.Echo("Content Unloaded");
            Logger.WriteLine("Content Unloaded");
        }
        public static ExitState exitState { get; set; }
        /// <summary>
        /// The state is ended with null as its successor and is not disposed here. A fresh
        /// ExitState is created before End runs.
        /// </summary>
        protected override void OnExiting(Object sender, EventArgs args)
        {
            base.OnExiting(sender, args);
            exitState = new ExitState();
            if (_curState != null)
            {
                _curState.End(null);
            }
        }

        /// <summary>
        /// Unlike SetRenderSettings, this changes only the size and leaves fullscreen, borderless,
        /// multisampling and vsync as they are. The player bounds, state and Graphics are updated
        /// only while a state is active.
        /// </summary>
        public static void ChangeResolution(int width, int height)
        {
            Logger.WriteLine("Changing Resolution to: " + Settings.ResolutionX + "," + Settings.ResolutionY);
            SCREEN_WIDTH = width;
            SCREEN_HALF_WIDTH = SCREEN_WIDTH / 2;
            SCREEN_HEIGHT = height;
            SCREEN_HALF_HEIGHT = SCREEN_HEIGHT / 2;
            _graphicsDeviceManager.PreferredBackBufferWidth = SCREEN_WIDTH;
            _graphicsDeviceManager.PreferredBackBufferHeight = SCREEN_HEIGHT;
            _graphicsDeviceManager.ApplyChanges();
            if (_curState != null)
            {
                if (_playerEntity != null)
                {
                    _playerEntity.ScreenBounds.Width = SCREEN_WIDTH;
                    _playerEntity.ScreenBounds.Height = SCREEN_HEIGHT;
                }
                _curState.ChangeResolution(width, height);
                Graphics.ChangeResolution(width, height);
            }
        }

        /// <summary>
        /// Each branch applies the change at once.
        /// </summary>
        public static void SetFullscreen(bool full)
        {
            if (full)
            {
                _graphicsDeviceManager.IsFullScreen = true;
                _graphicsDeviceManager.ApplyChanges();
            }
            else
            {
                _graphicsDeviceManager.IsFullScreen = false;
                _graphicsDeviceManager.ApplyChanges();
            }
        }

        /// <summary>
        /// As with fullscreen, the change is applied at once.
        /// </summary>
        public static void SetVSync(bool on)
        {
            if (on)
            {
                _graphicsDeviceManager.SynchronizeWithVerticalRetrace = true;
                _graphicsDeviceManager.ApplyChanges();
            }
            else
            {
                _graphicsDeviceManager.SynchronizeWithVerticalRetrace = false;
                _graphicsDeviceManager.ApplyChanges();
            }
        }

        /// <summary>
        /// Indices other than 0 and 1 change nothing and skip ApplyChanges.
        /// </summary>
        public static void SetAntiAliasing(int antiAliasingIndex)
        {
            switch (antiAliasingIndex)
            {
                case 0:
                    _graphicsDeviceManager.PreferMultiSampling = false;
                    _graphicsDeviceManager.ApplyChanges();
                    break;
                case 1:
                    _graphicsDeviceManager.PreferMultiSampling = true;
                    _graphicsDeviceManager.ApplyChanges();
                    break;
            }
        }

        /// <summary>
        /// Index 0 turns good lighting off and 1 turns it on; other values keep the current flag.
        /// The lighting subdivisions are then always synced to that flag, 1 when off and 2 when on.
        /// </summary>
        public static void SetShadowQuality(int shadowQualityIndex)
        {
            switch (shadowQualityIndex)
            {
                case 0:
                    GameInput.goodLighting = false;
                    break;
                case 1:
                    GameInput.goodLighting = true;
                    break;
            }
            if (!GameInput.goodLighting)
            {
                Map._lightingSubdivisions = 1;
            }
            else
            {
                Map._lightingSubdivisions = 2;
            }

        }

        /// <summary>
        /// The old state gets End with its successor before it is disposed. The new state then runs
        /// Initialize, LoadContent and Start in that order. A null state fails at Initialize, after
        /// the old one has already been ended and disposed.
        /// </summary>
        public static void SetState(State state)
        {
            if (_curState != null)
            {
                _curState.End(state);
                _curState.Dispose();
            }
            _curState = state;
            _curState.Initialize();
            _curState.LoadContent();
            _curState.Start();
        }

        public static State GetState()
        {
            return _curState;
        }

        /// <summary>
        /// The world is read from the current SaveHandler.UniverseName. The spawn handler is
        /// created and initialized before map.Initialize, and spawning is enabled only after that.
        /// Chunks are initialized last.
        /// </summary>
        public static Map LoadWorld(string worldName)
        {
            MapLoadingState.AddLoadingTextLine("Loading Chunks", "loadingchunks", true);
            Map map = SaveHandler.RetrieveWorld(SaveHandler.UniverseName, worldName);
            MapLoadingState.FinishTextLine("loadingchunks");
            MapLoadingState.AddLoadingTextLine("Initializing Map", "initmap", false);
            map.MobSpawnHandler = new SpawnHandler(map);
            map.MobSpawnHandler.Initialize(map.WorldGenDetails, map);
            map.Initialize();
            MapLoadingState.FinishTextLine("initmap");
            map.SpawningEnabled = true;
            MapLoadingState.AddLoadingTextLine("Initializing Chunks", "initchunks", false);
            map.InitializeChunks();
            MapLoadingState.FinishTextLine("initchunks");
            return map;
        }

        /// <summary>
        /// This follows the same steps as LoadWorld, but the universe and map names come from
        /// mapData.
        /// </summary>
        public static Map LoadWorldFromData(MapData mapData)
        {
            MapLoadingState.AddLoadingTextLine("Loading Chunks", "loadingchunks", true);
            Map map = SaveHandler.RetrieveWorld(mapData._universeName, mapData._mapName);
            MapLoadingState.FinishTextLine("loadingchunks");
            MapLoadingState.AddLoadingTextLine("Initializing Map", "initmap", false);
            map.MobSpawnHandler = new SpawnHandler(map);
            map.MobSpawnHandler.Initialize(map.WorldGenDetails, map);
            map.Initialize();
            MapLoadingState.FinishTextLine("initmap");
            map.SpawningEnabled = true;
            MapLoadingState.AddLoadingTextLine("Initializing Chunks", "initchunks", false);
            map.InitializeChunks();
            MapLoadingState.FinishTextLine("initchunks");
            return map;
        }

        /// <summary>
        /// The map is sized by chunk counts for each MapSize; an unlisted size skips Prepare. The
        /// spawn handler is constructed before Generate but initialized after it, using the
        /// WorldGenDetails that Generate produces.
        /// </summary>
        public static Map CreateNewMap(string worldName, MapSize mapSize, MapGenType mapType, int hostility, string universeName, bool save = true)
        {
            Map map = new Map();

            map.UniverseName = universeName;
            map.Hostility = hostility;

            switch (mapSize)
            {
                case MapSize.SMALL:
                    map.Prepare(Map.SMALL_CHUNKS_WIDTH, Map.NORMAL_CHUNKS_HEIGHT);
                    break;
                case MapSize.MEDIUM:
                    map.Prepare(Map.MEDIUM_CHUNKS_WIDTH, Map.NORMAL_CHUNKS_HEIGHT);
                    break;
                case MapSize.LARGE:
                    map.Prepare(Map.LARGE_CHUNKS_WIDTH, Map.NORMAL_CHUNKS_HEIGHT);
                    break;
                case MapSize.SMALL_DEEP:
                    map.Prepare(Map.VERY_SMALL_CHUNKS_WIDTH, Map.SMALL_DEEP_CHUNKS_HEIGHT);
                    break;
            }

            map.MobSpawnHandler = new SpawnHandler(map);
            map.Generate(mapType, mapSize);
            map.MobSpawnHandler.Initialize(map.WorldGenDetails, map);
            map.Initialize();
            // The "Saving Map" line is shown even when save is false, but it is finished only when
            // the map is actually inserted.
            MapLoadingState.AddLoadingTextLine("Saving Map", "savingmap", false);
            map.GeneratePostInsert();
            if (save)
            {
                SaveHandler.InsertNewWorld(universeName, worldName, map);
                MapLoadingState.FinishTextLine("savingmap");
            }

            // Every chunk is stamped with the map's MapId after the save step. The upper bounds
            // are inclusive, so a 4x2 chunk array gives width 3 and height 1, and every index is
            // covered.
            Chunk[,] chunks = map._chunks;
            int width = chunks.GetUpperBound(0);
            int height = chunks.GetUpperBound(1);
            for (int i = chunks.GetLowerBound(0); i <= width; i++)
            {
                for (int j = chunks.GetLowerBound(1); j <= height; j++)
                {
                    chunks[i, j].MapId = map.MapId;
                }
            }

            map.InitializeChunks();
            return map;
        }

        /// <summary>
        /// MonoGame's Exit raises the exiting event, so OnExiting still creates the ExitState and
        /// ends the current state.
        /// </summary>
        public static void QuitGame()
        {
            _instance.Exit();
        }

        public static SpaceGame GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// This reports whether the game window is the active one.
        /// </summary>
        public static bool HasFocus()
        {
            return _instance.IsActive;
        }

        public static bool GameRunning
        {
            get { return (_gameRunning); }
            set { _gameRunning = value; }
        }
        public static float TimeMod
        {
            get { return (_timeMod); }
            set { _timeMod = value; }
        }

        public static GraphicsAdapter GetGraphicsAdapter()
        {
            return GraphicsAdapter.DefaultAdapter;
        }

        public static GraphicsDevice GetGraphicsDevice()
        {
            return _graphicsDeviceManager.GraphicsDevice;
        }

        public static void SetContent()
        {
            // This hands the game's current content manager to ContentHandler.
            ContentHandler.SetContent(_instance.Content);
        }


        /// <summary>
        /// The state is ended here, before Exit is requested.
        /// </summary>
        public void PrepareExit()
        {
            exitState = new ExitState();
            if (_curState != null)
            {
                _curState.End(null);
            }
            Exit();
        }
    }

    /// <summary>
    /// Assets whose names contain "texture" or "dict" go through the base loader and are cached by
    /// it. All other names are read through ReadAsset, which does not cache the result.
    /// </summary>
    class MyContentManager : ContentManager
    {
        public MyContentManager(IServiceProvider serviceProvider, string rootDirectory)
                : base(serviceProvider, rootDirectory)
        {
        }

        public override T Load<T>(string assetName)
        {
            // The match is a case-sensitive substring test. "Sprites/texture_rock" is cached,
            // while "Sprites/Texture_rock" or "Sounds/boom" produce a new object on every Load
            // call.
            if (assetName.Contains("texture") || // Load those with ContentManager (they will be cached and ready for reuse)
                assetName.Contains("dict"))
            {
                return base.Load<T>(assetName);
            }
            else
            {
                return this.ReadAsset<T>(assetName, null);
            }
        }
    }

}
