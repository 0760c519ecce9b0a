/*
 * Runs one map session for the local player. Initialize publishes the map, the player and a new
 * HUD through SpaceGame's static fields, LoadContent loads the HUD and builds the parallax, and
 * Start clears the pause flags and may start an intro. Each Update sends input either to the
 * topmost prompt or to the player, then advances the world, camera, sleep and autosave. Draw
 * builds the world in a render target using the camera transform, copies it to the screen and
 * draws screen-space layers over it.
 */
using System.Collections.Generic;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Audio;
using SignsOfLife.Camera;
using SignsOfLife.Cutscenes;
using SignsOfLife.Dialogue;
using SignsOfLife.Entities;
using SignsOfLife.Generators.Terrain;
using SignsOfLife.IO;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Steam;
using SignsOfLife.UI;
using SignsOfLife.UI.Menus;

namespace SignsOfLife.States
{
    /// <summary>
    /// The running game: updates and draws the map, the player, the HUD, dialogue, particles and
    /// the current cutscene, and owns the input, sleep, prompts, the in-game menu and saving.
    /// </summary>
    internal class GameState : State
    {
        /// <summary>
        /// 5 × 60 × 1000 = 300,000 ms, five minutes of real play between autosave attempts.
        /// </summary>
        private const float AUTOSAVE_INTERVAL_MS = 5 * 60 * 1000;
        /// <summary>
        /// Both fades move by this amount each second: the sleep fade takes one second to go from 0
        /// to 1, and the wake overlay, which starts at 2, takes two seconds to reach 0.
        /// </summary>
        private const float SLEEP_FADE_PER_SECOND = 1f;
        /// <summary>
        /// While asleep, map time moves 120 ms for each real millisecond, so one real second skips
        /// two minutes of map time.
        /// </summary>
        private const float SLEEP_TIME_SCALE = 120f;
        /// <summary>
        /// Caps the fast-forward at 20 real seconds, which at 120 times speed is 2,400,000 ms, or
        /// 40 minutes, of map time.
        /// </summary>
        private const float MAX_SLEEP_MS = 20000f;

        private Map _map;
        private PlayerEntity _playerEntity;
        private bool _newMap;
        private bool _isHost;
        private Camera2D _camera;
        private SpriteBatch _spriteBatch;
        private Cutscene _curCutscene;
        private List<PromptMenu> _promptMenus = new List<PromptMenu>();
        private float _autosaveTimeMS;

        public GameInput _input;
        /// <summary>
        /// PreserveContents keeps whatever the target already holds when Draw sets it as the target
        /// again, which matters because Draw does not clear it when a background is drawn.
        /// </summary>
        public RenderTarget2D _compositeRenderTarget;
        public bool DoDrawBackground = true;
        /// <summary>
        /// Checked at the top of Update; on the frame it is set, Update generates the bauble world
        /// and does nothing else.
        /// </summary>
        public bool _queuedGenerateAndWarpToBauble;
        /// <summary>
        /// Set to 2 on waking and lowered every Update. Draw clamps it to 1, so the screen stays
        /// fully black for the first second and clears over the next.
        /// </summary>
        public float _wakeUpOverlayAlpha;

        private bool _sleeping;
        /// <summary>
        /// Rises from 0 toward 1 when sleep starts; map time is skipped only once it reaches 1, and
        /// WakeUp sets it back to 0.
        /// </summary>
        private float _sleepAlpha;
        /// <summary>
        /// Real milliseconds spent skipping time during this sleep, compared against MAX_SLEEP_MS;
        /// the fade-in does not count.
        /// </summary>
        private float _sleptMS;
        /// <summary>
        /// Only "moveToScreen" is acted on, by recentring the camera on waking; WakeUp clears the
        /// value either way.
        /// </summary>
        public string _sleepAction;

        /// <summary>
        /// Built on first use and cleared when the resolution changes, so the next use rebuilds the
        /// buttons at the new screen size.
        /// </summary>
        private List<StartMenuStuff.StartMenuButton> _inGameMenuButtons = new List<StartMenuStuff.StartMenuButton>();
        private string _inGameMenuMessage;

        /// <summary>
        /// newMap lets Start play an intro cutscene; isHost decides whether autosave and End save
        /// the world.
        /// </summary>
        public GameState(Map map, PlayerEntity playerEntity, bool newMap = false, bool isHost = true)
        {
            _map = map;
            _playerEntity = playerEntity;
            _newMap = newMap;
            _isHost = isHost;
        }

        /// <summary>
        /// Must run before LoadContent, which calls LoadContent on the HUD created here.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            _spriteBatch = new SpriteBatch(SpaceGame.GetGraphicsDevice());
            _camera = new Camera2D();
            _input = new GameInput();
            CreateRenderTargets(SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT);

            SpaceGame._map = _map;
            SpaceGame._playerEntity = _playerEntity;
            NewHUD.SetActivePlayer(_playerEntity);
            SpaceGame._hud = new Hud();
            SpaceGame._hud.SetPlayer(_playerEntity);
            // The player is added only if it is not already there, so a player already on the map
            // is not added twice.
            if (!_map.Players.Contains(_playerEntity))
            {
                _map.AddPlayer(_playerEntity);
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();
            SpaceGame._hud.LoadContent();
            NewHUD.LoadContent();
            NewHUD.BeginGame();
            NewHUD.SetupFlaggedButtons();
            NewHUD.CalculateSlots();
            _map.ParallaxMap.Generate();
        }

        public override void Start()
        {
            base.Start();
            SpaceGame.GameRunning = true;
            SpaceGame._inGameMenuOpen = false;
            SpaceGame._paused = false;
            _camera.Pos = _playerEntity.CurGlobalCenter;
            CameraHandler.CenterCamera();

            // The intro plays only on a new map and only once per player, because _hasDoneIntro is
            // set before the cutscene starts; map types not listed here get no cutscene.
            if (_newMap && !_playerEntity._hasDoneIntro)
            {
                _playerEntity._hasDoneIntro = true;
                switch (_map.MapGenType)
                {
                    case MapGenType.NEW_EARTH:
                        SetCutscene(new CS_PodSmashIntro(_playerEntity, _map));
                        break;
                    case MapGenType.STARTING_ASTEROID:
                        SetCutscene(new SunnyIntro(_playerEntity, _map));
                        break;
                    case MapGenType.HEPHAESTUS:
                        SetCutscene(new CS_HephaestusIntro(_playerEntity, _map));
                        break;
                }
            }
        }

        /// <summary>
        /// Any previous target is disposed before the new one replaces it. Initialize,
        /// ChangeResolution and device resets all come through here.
        /// </summary>
        private void CreateRenderTargets(int width, int height)
        {
            if (_compositeRenderTarget != null)
            {
                _compositeRenderTarget.Dispose();
            }
            _compositeRenderTarget = new RenderTarget2D(SpaceGame.GetGraphicsDevice(), width, height, false,
                SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
        }

        public Camera2D GetCamera()
        {
            return _camera;
        }

        public Cutscene GetCurCutscene()
        {
            return _curCutscene;
        }

        /// <summary>
        /// The new cutscene is started here, so callers should pass it unstarted. The previous
        /// cutscene is dropped without any call on it, and passing null just clears it.
        /// </summary>
        public void SetCutscene(Cutscene cutscene)
        {
            _curCutscene = cutscene;
            if (cutscene != null)
            {
                cutscene.Start();
            }
        }

        /// <summary>
        /// Prompts stack: only the one added last is updated and drawn, and while any prompt is
        /// open, player input is not processed.
        /// </summary>
        public void AddPromptMenu(PromptMenu promptMenu)
        {
            _promptMenus.Add(promptMenu);
        }

        /// <summary>
        /// The screen fades to black and time runs fast until morning. A forced sleep (knocked
        /// out) cannot be ended by the player standing up.
        /// </summary>
        public void StartSleep(bool forced)
        {
            // _sleptMS is reset so the cap counts from this sleep. _sleepAlpha is not reset here;
            // it starts at 0 and is zeroed by every WakeUp.
            _sleeping = true;
            _sleptMS = 0f;
            _sleepForced = forced;
            SpaceGame._inGameMenuOpen = false;
        }

        private bool _sleepForced;

        /// <summary>
        /// It does nothing when not asleep or when the sleep was forced; a forced sleep ends only
        /// through UpdateSleep.
        /// </summary>
        public void StopSleep()
        {
            if (!_sleeping || _sleepForced)
            {
                return;
            }
            WakeUp();
        }

        /// <summary>
        /// The wake overlay starts at 2 and a save is tried with its result ignored, so each sleep
        /// ends with a save even though autosave is skipped while sleeping.
        /// </summary>
        private void WakeUp()
        {
            _sleeping = false;
            _sleepForced = false;
            _sleepAlpha = 0f;
            _wakeUpOverlayAlpha = 2f;
            if (_sleepAction == "moveToScreen")
            {
                CameraHandler.CenterCameraWithTransition(1000f);
            }
            _sleepAction = null;
            SaveHandler.TryForceSave();
        }

        /// <summary>
        /// The wake overlay fades every frame, asleep or not. While asleep, the early return during
        /// the darkening means no time is skipped in that first second; after it, each frame skips
        /// elapsed × 120 ms of map time.
        /// </summary>
        private void UpdateSleep(GameTime gameTime)
        {
            float elapsedMS = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_wakeUpOverlayAlpha > 0f)
            {
                _wakeUpOverlayAlpha -= elapsedMS / 1000f * SLEEP_FADE_PER_SECOND;
            }
            if (!_sleeping)
            {
                return;
            }
            if (_sleepAlpha < 1f)
            {
                _sleepAlpha += elapsedMS / 1000f * SLEEP_FADE_PER_SECOND;
                return;
            }
            int timeBefore = _map.TimeMS;
            _map.SkipTimeForward(elapsedMS * SLEEP_TIME_SCALE);
            _sleptMS += elapsedMS;
            // Morning means this one step moved TimeMS from below DayStartTime to at or above it;
            // with 16 ms elapsed, a step covers 1,920 ms. A sleep begun at or after DayStartTime
            // cannot wake this way on its first step, so it waits for a later crossing or the cap.
            bool reachedMorning = timeBefore < _map.DayStartTime && _map.TimeMS >= _map.DayStartTime;
            if (reachedMorning || _sleptMS > MAX_SLEEP_MS)
            {
                WakeUp();
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            SteamHandler.Update(gameTime);

            // The flag is cleared before the world is generated, so the generation runs once, and
            // the rest of this frame is skipped.
            if (_queuedGenerateAndWarpToBauble)
            {
                _queuedGenerateAndWarpToBauble = false;
                TG_XenoidBauble.GenerateWorld();
                return;
            }

            // Dead prompts are removed back to front, so RemoveAt never shifts an index that is
            // still to be visited.
            for (int i = _promptMenus.Count - 1; i >= 0; i--)
            {
                if (_promptMenus[i]._isDead)
                {
                    _promptMenus.RemoveAt(i);
                }
            }
            // With a prompt open, only the input states are refreshed and the top prompt updated,
            // so the player cannot act behind it.
            if (_promptMenus.Count > 0)
            {
                GameInput.UpdateStates();
                _promptMenus[_promptMenus.Count - 1].Update(gameTime);
            }
            else
            {
                _input.Update(gameTime, _playerEntity, SpaceGame._hud, _map);
                // If input handling ended this state, the rest of the frame is not run.
                if (_ended)
                {
                    return;
                }
            }

            if (SpaceGame._inGameMenuOpen)
            {
                UpdateInGameMenu();
                // With no remote server and at most one player, the open menu pauses the world by
                // returning here; with others connected, the world keeps running behind it.
                if (_ended || (!NetworkUtils.IsConnectedToRemoteServer && NetworkUtils.GetPlayers().Count <= 1))
                {
                    return;
                }
            }

            if (_curCutscene != null)
            {
                _curCutscene.Update(gameTime);
            }

            _map.Update(gameTime, _playerEntity);
            EntityHandler.updateProjectiles(_map, gameTime);
            EntityHandler.HandleScifiBeamThingies(gameTime);
            AudioHandler.Update(gameTime, _map);
            SpaceGame._hud.Update(gameTime, _playerEntity);
            DialogueHandler.Update(gameTime);
            ParticleHandler.Update(gameTime);
            Graphics.Update(gameTime);

            CameraHandler.UpdateScreenShake(gameTime);
            CameraHandler.UpdateCamera(gameTime);
            // Set after the camera handlers have updated, so this frame's combined offset is
            // applied to the player's centre.
            _camera.Pos = _playerEntity.CurGlobalCenter + CameraHandler._combinedCameraOffset;
            _map.UpdateParallax(gameTime, _playerEntity);

            UpdateSleep(gameTime);

            _autosaveTimeMS += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Only the host autosaves, and never while asleep. The timer resets only when a save
            // succeeds, so a busy save is retried every frame until one goes through.
            if (_autosaveTimeMS > AUTOSAVE_INTERVAL_MS && _isHost && !_sleeping)
            {
                if (SaveHandler.TryForceSave())
                {
                    _autosaveTimeMS = 0f;
                }
            }
        }

        /// <summary>
        /// Four labels, 60 px apart, starting 30 px per label above the middle of the screen: at a
        /// height of 720 they sit at y 240, 300, 360 and 420, each centred horizontally.
        /// </summary>
        private void BuildInGameMenu()
        {
            _inGameMenuButtons.Clear();
            string[] labels = { "Resume", "Save Game", "Quit to Menu", "Quit Game" };
            float y = SpaceGame.SCREEN_HEIGHT / 2 - labels.Length * 30;
            foreach (string label in labels)
            {
                Vector2 size = ContentHandler.SpriteFontLarge.MeasureString(label);
                Vector2 pos = new Vector2((int)(SpaceGame.SCREEN_WIDTH / 2 - size.X / 2), (int)y);
                _inGameMenuButtons.Add(new StartMenuStuff.StartMenuButton(label, size, pos, new Rectangle(0, 0, (int)size.X, (int)size.Y)));
                y += 60;
            }
        }

        /// <summary>
        /// Acts only on a left press, and handles at most the first button under the mouse. The
        /// cases match the labels set in BuildInGameMenu, so renaming a label means changing both.
        /// </summary>
        private void UpdateInGameMenu()
        {
            if (_inGameMenuButtons.Count == 0)
            {
                BuildInGameMenu();
            }
            if (!GameInput.LeftPressed())
            {
                return;
            }
            Vector2 mouse = new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
            foreach (StartMenuStuff.StartMenuButton button in _inGameMenuButtons)
            {
                if (!button.IsAtPoint(mouse))
                {
                    continue;
                }
                AudioHandler.PlaySoundFX("ui_click");
                switch (button._label)
                {
                    case "Resume":
                        SpaceGame._inGameMenuOpen = false;
                        break;
                    case "Save Game":
                        _inGameMenuMessage = SaveHandler.TryForceSave() ? "Game saved." : "The save is busy, try again.";
                        break;
                    case "Quit to Menu":
                        SpaceGame._inGameMenuOpen = false;
                        SpaceGame.SetState(new StartMenuState());
                        break;
                    case "Quit Game":
                        SpaceGame.QuitGame();
                        break;
                }
                return;
            }
        }

        /// <summary>
        /// Some calls below run with no batch open and manage their own; the pairs of Begin and End
        /// here wrap only the calls that need the camera transform.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            GraphicsDevice gd = SpaceGame.GetGraphicsDevice();
            Vector2 camPos = _camera.Pos;
            int width = SpaceGame.SCREEN_WIDTH;
            int height = SpaceGame.SCREEN_HEIGHT;

            // When a background is drawn, the target is not cleared afterwards, so whatever the
            // parallax left in it stays under the world; otherwise the target starts black.
            if (DoDrawBackground && _map.ParallaxMap != null)
            {
                _map.ParallaxMap.Draw(_spriteBatch, Color.White, _map.WorldRotationDeg, _compositeRenderTarget);
            }
            gd.SetRenderTarget(_compositeRenderTarget);
            if (!DoDrawBackground || _map.ParallaxMap == null)
            {
                gd.Clear(Color.Black);
            }

            // DrawTiles ends the batch it is given and leaves a plain one open for the caller.
            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _camera.get_transformation());
            if (_curCutscene != null)
            {
                _curCutscene.DrawBelowBackground(_spriteBatch);
            }
            _map.DrawPermanentBackgroundTiles(_spriteBatch, camPos, width, height);
            _spriteBatch.End();
            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _camera.get_transformation());
            _map.DrawModifiableBackgroundTiles(_spriteBatch, camPos, width, height);
            _spriteBatch.End();
            // DrawPlayers is called twice, with true here and with false after the mobs, so
            // players are drawn in two passes around the entities.
            _map.DrawPlayers(_spriteBatch, gameTime, true);
            _map.DrawStaticPrefabs(_spriteBatch);
            ParticleHandler.DrawUnderCreatures();
            if (_curCutscene != null)
            {
                _curCutscene.DrawEntities(_spriteBatch);
            }
            EntityHandler.DrawBottomProjectiles(_spriteBatch);
            _map.DrawEntities(_spriteBatch);
            _map.DrawMobs(_spriteBatch);

            _map.DrawPlayers(_spriteBatch, gameTime, false);
            EntityHandler.DrawTopProjectiles(_spriteBatch);

            DrawPlacingPrefab();
            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _camera.get_transformation());
            _map.DrawForegroundTiles(_spriteBatch, camPos, width, height);
            _spriteBatch.End();
            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _camera.get_transformation());
            _map.DrawEffects(_spriteBatch);
            _spriteBatch.End();
            ParticleHandler.Draw(_spriteBatch);
            _map.DrawLighting(_spriteBatch, camPos, _map.StartingLightLevel);
            _map.DrawOver(_spriteBatch);
            _map.DrawPlayerWeaponEffects(_spriteBatch);

            // Dialogue and chat lines use the camera transform, so they stay placed in the world
            // over whoever is speaking.
            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _camera.get_transformation());
            DialogueHandler.Draw(_spriteBatch);
            DrawPlayerChatLines();
            _spriteBatch.End();

            // The composite is copied unscaled at the top left; the HUD and overlays after it are
            // drawn straight to the screen without the camera transform.
            gd.SetRenderTarget(null);
            gd.Clear(Color.Black);
            _spriteBatch.Begin();
            _spriteBatch.Draw(_compositeRenderTarget, Vector2.Zero, Color.White);
            _spriteBatch.End();

            ParticleHandler.DrawScreen(_spriteBatch);
            NewHUD.Draw(_spriteBatch);
            SpaceGame._hud.Draw(_spriteBatch);
            Graphics.Draw(_spriteBatch);

            if (_curCutscene != null)
            {
                _curCutscene.DrawScreenOver(_spriteBatch);
            }

            _spriteBatch.Begin();
            // While asleep the fade uses _sleepAlpha, and awake it uses the wake overlay, which
            // can be above 1 or below 0; after clamping, 1.5 draws fully black and -0.01 draws
            // nothing.
            float overlay = MathHelper.Clamp(_sleeping ? _sleepAlpha : _wakeUpOverlayAlpha, 0f, 1f);
            if (overlay > 0f)
            {
                _spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(0, 0, width, height), Color.Black * overlay);
            }
            if (SpaceGame._inGameMenuOpen)
            {
                DrawInGameMenu();
            }
            _spriteBatch.End();

            if (_promptMenus.Count > 0)
            {
                _promptMenus[_promptMenus.Count - 1].Draw(_spriteBatch);
            }
        }

        /// <summary>
        /// What each player said stacks upwards above its head, the newest line lowest, fading as
        /// the lines run out.
        /// </summary>
        private void DrawPlayerChatLines()
        {
            // Each player's lines start 8 px above player.Y and climb by the height of each line
            // drawn. While chat input is open, hidden lines are drawn as well, at their own Alpha.
            foreach (PlayerEntity player in _map.Players)
            {
                float bottomY = player.Y - 8;
                for (int i = player.ChatLines.Count - 1; i >= 0; i--)
                {
                    PlayerChatLine line = player.ChatLines[i];
                    if (!SpaceGame._hud.TakingChatInput && !line.IsVisible())
                    {
                        continue;
                    }
                    Vector2 size = ContentHandler.SpriteFont.MeasureString(line.Message);
                    bottomY -= size.Y;
                    Graphics.DrawString(_spriteBatch, line.Message, new Vector2(player.CurGlobalCenter.X - size.X / 2, bottomY), DrawStringParams.Create(Color.White * line.Alpha, ContentHandler.SpriteFont));
                }
            }
        }

        /// <summary>
        /// The prefab being placed is drawn where it would go, following the cursor.
        /// </summary>
        private void DrawPlacingPrefab()
        {
            StaticPrefab prefab = GameInput.GetPlacingPrefab();
            if (prefab == null)
            {
                return;
            }
            // Prefabs that draw in a sprite batch get an immediate batch with the scissor
            // rasterizer and the camera transform, so they are given an identity matrix; the
            // others are given the camera matrix instead.
            if (prefab.DrawsInSpriteBatch)
            {
                _spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, StaticPrefab._scissorRasterizerState, null, _camera.get_transformation());
                prefab.DrawInSpriteBatch(_spriteBatch, Matrix.Identity);
                _spriteBatch.End();
            }
            else
            {
                prefab.Draw(_spriteBatch, _camera.get_transformation());
            }
        }

        /// <summary>
        /// Runs inside the screen batch opened in Draw: the screen is dimmed with 60% black, the
        /// hovered label is white and the others cyan, and the save message sits 80 px above the
        /// bottom.
        /// </summary>
        private void DrawInGameMenu()
        {
            if (_inGameMenuButtons.Count == 0)
            {
                BuildInGameMenu();
            }
            _spriteBatch.Draw(Graphics._whiteSquare, new Rectangle(0, 0, SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT), Color.Black * 0.6f);
            Vector2 mouse = new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
            foreach (StartMenuStuff.StartMenuButton button in _inGameMenuButtons)
            {
                Color color = button.IsAtPoint(mouse) ? Color.White : Color.Cyan;
                _spriteBatch.DrawString(ContentHandler.SpriteFontLarge, button._label, button._position, color);
            }
            if (_inGameMenuMessage != null)
            {
                Vector2 size = ContentHandler.SpriteFont.MeasureString(_inGameMenuMessage);
                _spriteBatch.DrawString(ContentHandler.SpriteFont, _inGameMenuMessage, new Vector2((int)(SpaceGame.SCREEN_WIDTH / 2 - size.X / 2), SpaceGame.SCREEN_HEIGHT - 80), Color.Cyan);
            }
        }

        public override void ChangeResolution(int width, int height)
        {
            base.ChangeResolution(width, height);
            CreateRenderTargets(width, height);
            if (_map.ParallaxMap != null)
            {
                _map.ParallaxMap.ChangeResolution(width, height);
            }
            // The buttons are cleared so that the next use rebuilds them centred for the new size.
            _inGameMenuButtons.Clear();
            NewHUD.CalculateScrollSlotPositions(NewHUD._newScrollSlots);
            NewHUD.CalculateScrollSlotPositions(NewHUD._manualScrollSlots);
            NewHUD.CalculateQuickSlotPositions();
            NewHUD.CalculateButtonHolderPositions();
            NewHUD.CalculateTooltipRegions();
        }

        public override void GraphicsDevice_DeviceReset()
        {
            base.GraphicsDevice_DeviceReset();
            CreateRenderTargets(SpaceGame.SCREEN_WIDTH, SpaceGame.SCREEN_HEIGHT);
        }

        /// <summary>
        /// Saves the world. Leaving for another map takes the player off this one; leaving for the
        /// menu clears the game globals.
        /// </summary>
        public override void End(State nextState)
        {
            base.End(nextState);
            // The save attempt and the cleanup run whatever the next state is; the globals below
            // are cleared only for StartMenuState, so any other next state still finds them set.
            if (_isHost)
            {
                SaveHandler.TryForceSave();
            }
            SpaceGame.GameRunning = false;
            SpaceGame._inGameMenuOpen = false;
            _input.Dispose();
            GameInput.StopPlacingPrefab();
            DialogueHandler.CleanUp();
            ParticleHandler.CleanUp();
            _map.RemovePlayer(_playerEntity);
            if (nextState is StartMenuState)
            {
                NewHUD.CleanUp();
                SpaceGame._map = null;
                SpaceGame._playerEntity = null;
                SpaceGame._hud = null;
            }
        }

        public override void Dispose()
        {
            _spriteBatch.Dispose();
            if (_compositeRenderTarget != null)
            {
                _compositeRenderTarget.Dispose();
            }
            base.Dispose();
        }
    }
}
