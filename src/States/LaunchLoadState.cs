/*
 * Shows the launch loading screen and drives startup until the start menu takes over. Update pumps
 * Steam and the workshop handler and holds back startup while subscribed workshop items are
 * checked. It then queues the game's PostLaunch on the thread pool once and, when SpaceGame
 * reports it is initialized, hands over to StartMenuState. Progress lines live in a static list
 * that the static methods add to and update by id. Draw renders those lines with optional
 * percentages and check marks over a cover-scaled star background.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Steam;
using SignsOfLife.Utils;
using SignsOfLife.Network;
using SignsOfLife.IO;
using System.Threading;
using System;

namespace SignsOfLife.States
{
    /// <summary>
    /// Load screen including text lines.
    /// </summary>
    internal class LaunchLoadState : State
    {
        SpriteBatch _spriteBatch;
        Texture2D _backgroundTexture;
        Texture2D _checkTexture;

        int _numPeriods = 0;
        const float PERIOD_TIME_MS = 200f;
        float _curPeriodTimeMS = 0f;

        /// <summary>
        /// Static and recreated in every Initialize, so a new instance drops earlier lines; until
        /// the first Initialize it is null and the static helpers below return without doing
        /// anything.
        /// </summary>
        static List<LoadingTextLine> _loadingTextLines;
        /// <summary>
        /// Headline drawn in large font above the progress lines, set from anywhere via
        /// SetLoadingText.
        /// </summary>
        static string _loadingText = "";
        /// <summary>
        /// Set true after the first complete Draw; a frame that bails out on a disposed device does
        /// not count.
        /// </summary>
        private bool _finishedLoading;
        private SpaceGame _spaceGame;

        private Texture2D _whiteSquare;
        private bool _drawnOnce;
        private Texture2D _logoStampTexture;
        private static string _helpfulMessage = null;
        bool _startedInitialize;

        public LaunchLoadState(SpaceGame spaceGame)
        {
            _spaceGame = spaceGame;
            _logoStampTexture = ContentHandler.GetTexture("Sprites/logoStamp");
        }

        public override void Initialize()
        {
            base.Initialize();
            _spriteBatch = new SpriteBatch(SpaceGame.GetGraphicsDevice());
            // Creating the list here is what lets AddLoadingTextLine and the other static helpers
            // start taking effect.
            _loadingTextLines = new List<LoadingTextLine>();

            _whiteSquare = ContentHandler.GetTexture("Sprites/whiteSquare");
        }

        public override void LoadContent()
        {
            base.LoadContent();
            _backgroundTexture = ContentHandler.GetTexture("Sprites/Background/stars_new_cropped");
            _checkTexture = ContentHandler.GetTexture("Sprites/check");
        }

        public override void Dispose()
        {
            _spriteBatch.Dispose();
            base.Dispose();
        }

        public override void Start()
        {
            base.Start();
            _helpfulMessage = GetHelpfulMessage();
            // Starts the period timer at its full 200 ms interval.
            _curPeriodTimeMS = PERIOD_TIME_MS;
        }

        public override void End(State nextState)
        {
            base.End(nextState);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Steam callbacks are pumped here every frame, because the workshop check below
            // depends on them progressing while this screen is up.
            SteamHandler.Update(gameTime);
            if (SteamWorkshopHandler.singleton != null)
            {
                SteamWorkshopHandler.singleton.Update(gameTime);
            }

            // Startup waits only when Steam is initialized and the workshop is still checking
            // subscribed items; without Steam it proceeds on the first Update.
            bool allowInitialize = true;
            if (SteamHandler.Initialized)
            {
                if (SteamWorkshopHandler.singleton.CheckingSubscribedItems)
                {
                    allowInitialize = false;
                }
            }

            if (allowInitialize)
            {
                if (!_startedInitialize)
                {
                    // Once the workshop wait is over, the line with id "workshop" gets its check
                    // mark.
                    FinishTextLine("workshop");
                    
                    // The flag is set before the work is queued, so later frames skip this block
                    // and PostLaunch is queued exactly once.
                    _startedInitialize = true;
                    _spaceGame.RetrieveSettings();
                    // Settings must be retrieved first, because SetRenderSettings reads the
                    // resolution, screen mode and anti-aliasing values they fill in.
                    _spaceGame.SetRenderSettings(Settings.ResolutionX, Settings.ResolutionY, Settings.ScreenModeIndex, Settings.AntiAliasingIndex);
                    // PostLaunch runs on a pool thread with this state as its argument, so the
                    // render loop keeps drawing progress meanwhile.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(_spaceGame.PostLaunch), this);
                    
                }
            }
            // Checked every frame, including the frame that queued PostLaunch, so the switch
            // happens as soon as SpaceGame.Initialized is true.
            if (SpaceGame.Initialized && allowInitialize)
            {
                FinishTextLine("initContent");
                _spaceGame.PostInitialize();
                SpaceGame.SetState(new StartMenuState());
                
            }
        }

        /// <summary>
        /// Picks a message with MathUtils.random.Next(13), which selects one of cases 0 to 12. Each
        /// message is wrapped in the large font to half the screen width. Tips that name a key
        /// insert its current binding from KeyBindingsHandler. Any other number falls to the
        /// empty-string default.
        /// </summary>
        private string GetHelpfulMessage()
        {
            int num = MathUtils.random.Next(13);
            switch (num)
            {
                case 0:
                    return StringUtils.WrapText3(ContentHandler.SpriteFontLarge, "Tip: You can toggle the inventory by pressing " + KeyBindingsHandler.GetBoundString(BindableAction.TOGGLE_INVENTORY) + ".", SpaceGame.SCREEN_WIDTH/2);
                case 1:
                    return StringUtils.WrapText3(ContentHandler.SpriteFontLarge, "Useful Fact: The human body cannot survive unprotected in space.", SpaceGame.SCREEN_WIDTH/2);
                case 2:
                    return StringUtils.WrapText3(ContentHandler.SpriteFontLarge, "Tip: You can scroll through the numbered slots on your HUD to switch to different equippable items from your inventory.", SpaceGame.SCREEN_WIDTH/2);
                case 3:
                    return StringUtils.WrapText3(ContentHandler.SpriteFontLarge, "Tip: Your items spew out of your body when you die, but they do not decay over time.", SpaceGame.SCREEN_WIDTH/2);
                case 4:
                    return StringUtils.WrapText3(ContentHandler.SpriteFontLarge, "Useful Fact: Its fine, everything is fine.", SpaceGame.SCREEN_WIDTH/2);
                case 5:
                    return StringUtils.WrapText3(ContentHandler.SpriteFontLarge, "Tip: You can upgrade your MEG wrist laser with gems you find. This works because of a complex series of reasons.", SpaceGame.SCREEN_WIDTH/2);
                case 6:
                    return StringUtils.WrapText3(ContentHandler.SpriteFontLarge, "Tip: Better lenses will allow your MEG wrist laser to break through denser materials.", SpaceGame.SCREEN_WIDTH/2);
                case 7:
                    return StringUtils.WrapText3(ContentHandler.SpriteFontLarge, "Tip: You can use the grab laser button (" + KeyBindingsHandler.GetBoundString(BindableAction.WRIST_GRAB_LASER) + ") to move items to selected containers.", SpaceGame.SCREEN_WIDTH/2);
                case 8:
                    return StringUtils.WrapText3(ContentHandler.SpriteFontLarge, "Tip: You can switch from /'Automatic/' hotbar mode to /'Manual/' by pressing " + KeyBindingsHandler.GetBoundString(BindableAction.SWITCH_HOTBAR_TYPE) + ".", SpaceGame.SCREEN_WIDTH/2);
                case 9:
                    return StringUtils.WrapText3(ContentHandler.SpriteFontLarge, "Useful Fact: The human body contains both molecules and atoms.", SpaceGame.SCREEN_WIDTH/2);
                case 10:
                    return StringUtils.WrapText3(ContentHandler.SpriteFontLarge, "Scientists are saying the future is going to be far more futuristic than they originally predicted.", SpaceGame.SCREEN_WIDTH/2);
                case 11:
                    return StringUtils.WrapText3(ContentHandler.SpriteFontLarge, "Tip: If you get stuck, don't forget that you can check the help menu by pressing the ? button at the top of the screen.", SpaceGame.SCREEN_WIDTH/2);
                case 12:
                    return StringUtils.WrapText3(ContentHandler.SpriteFontLarge, "You can holster your current held item by pressing " + KeyBindingsHandler.GetBoundString(BindableAction.HOLSTER) + ".", SpaceGame.SCREEN_WIDTH/2);
                default:
                    return "";
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // If the graphics device was disposed, for example after a device reset, the
            // SpriteBatch is rebuilt and content reverified, and the frame is skipped rather than
            // drawn with the dead device.
            if (_spriteBatch.GraphicsDevice.IsDisposed)
            {
                _spriteBatch = new SpriteBatch(SpaceGame.GetGraphicsDevice());
                ContentHandler.ManuallyVerifyContent();
                return;
            }
            base.Draw(gameTime);
            SpaceGame.GetGraphicsDevice().Clear(Color.Black);
            // Despite its name this is the screen centre, and every element below is placed
            // relative to it.
            Vector2 topLeftVector = new Vector2(SpaceGame.SCREEN_WIDTH / 2, SpaceGame.SCREEN_HEIGHT / 2);

            _spriteBatch.Begin();
            
            float xratio = (float)SpaceGame.SCREEN_WIDTH / (float)_backgroundTexture.Bounds.Width;
            float yratio = (float)SpaceGame.SCREEN_HEIGHT / (float)_backgroundTexture.Bounds.Height;
            // Taking the larger ratio makes the background cover the screen. For a 1280x720 screen
            // and a 1000x1000 texture, xratio is 1.28 and yratio 0.72, so the texture is drawn at
            // 1280x1280, centred by its origin, with top and bottom cropped.
            float bestRatio = Math.Max(xratio, yratio);

            _spriteBatch.Draw(_backgroundTexture, topLeftVector, _backgroundTexture.Bounds, Color.White, 0f, new Vector2(_backgroundTexture.Bounds.Width / 2, _backgroundTexture.Bounds.Height / 2), bestRatio, SpriteEffects.None, 0);
            string loadingText = _loadingText;
            // The text is measured before the periods are appended, so it is centred without them
            // and the dots grow to the right without shifting it.
            Vector2 loadingTextMeasurement = ContentHandler.SpriteFontLarge.MeasureString(loadingText);
            for (int i = 0; i < _numPeriods; i++)
            {
                loadingText += ".";
            }
            Graphics.DrawString(_spriteBatch, loadingText, topLeftVector + new Vector2((int)(-((float)loadingTextMeasurement.X / 2f)), 0), DrawStringParams.Create(
                Color.Cyan, ContentHandler.SpriteFontLarge, false, ""));
            int loadTextOffset = 0;
            int lineHeight = ContentHandler.GetSpriteFontHeight(ContentHandler.SpriteFont);
            // Iterates over an array copy, so lines added through the static helpers during this
            // loop do not disturb the enumeration; a null entry stops drawing the remaining lines.
            foreach (LoadingTextLine tl in _loadingTextLines.ToArray())
            {
                if (tl == null)
                {
                    break;
                }
                string text = tl.GetCompiledTextLine();
                Vector2 textMeasurement = ContentHandler.SpriteFont.MeasureString(text);
                // Each line is centred horizontally and starts 20 pixels below the centre plus one
                // small-font line height per earlier line. With a 16 pixel line height, the third
                // line sits 52 pixels below the centre.
                Graphics.DrawString(_spriteBatch, text, topLeftVector + new Vector2((int)(-((float)textMeasurement.X / 2f)), 20 + loadTextOffset * lineHeight), DrawStringParams.Create(
                    Color.Cyan, ContentHandler.SpriteFont, false, ""));
                if (tl.IsFinished())
                {
                    // The check mark sits 5 pixels right of the line's text. Its vertical centre
                    // is 25 pixels below the row offset, which lines it up with that row's text.
                    _spriteBatch.Draw(_checkTexture, new Vector2((int)(topLeftVector.X + textMeasurement.X / 2f + 5f), (int)(topLeftVector.Y - _checkTexture.Height / 2 + 25f + loadTextOffset * lineHeight)), _checkTexture.Bounds, Color.Cyan);
                }
                loadTextOffset++;
            }
            
            Vector2 logoPos = new Vector2(SpaceGame.SCREEN_WIDTH - _logoStampTexture.Width - 10, SpaceGame.SCREEN_HEIGHT - _logoStampTexture.Height - 10);
            // This position wins: the logo is centred horizontally with its top at one sixth of
            // the screen height.
            logoPos = new Vector2(SpaceGame.SCREEN_WIDTH/2 - _logoStampTexture.Width/2, SpaceGame.SCREEN_HEIGHT/6);
            _spriteBatch.Draw(_logoStampTexture, logoPos, _logoStampTexture.Bounds, Color.White);

            string version = "Version " + SpaceGame.VERSION_STRING;
            Vector2 stringLength = ContentHandler.SpriteFontSmall.MeasureString(version);
            // The version text starts 30 pixels left of the logo's middle and its bottom sits 10
            // pixels above the logo's bottom edge, drawn over the logo.
            Graphics.DrawString(_spriteBatch, version, new Vector2(logoPos.X + _logoStampTexture.Width/2 - 30, logoPos.Y + _logoStampTexture.Height - stringLength.Y - 10), DrawStringParams.Create(
                false, Color.Cyan, ContentHandler.SpriteFontSmall, ""));
            _spriteBatch.End();
            _drawnOnce = true;
        }

        public static void SetLoadingText(string loadingText)
        {
            _loadingText = loadingText;
        }

        public static void ClearLoadingStrings()
        {
            _loadingTextLines.Clear();
        }

        public static void AddLoadingTextLine(string loadingString)
        {
            // Lines added without an id cannot be updated, finished or given a percentage
            // afterwards, because the id lookups skip null ids.
            AddLoadingTextLine(loadingString, null, false);
        }

        public static void AddLoadingTextLine(string loadingString, string id, bool hasPercent)
        {
            if (_loadingTextLines == null)
            {
                return;
            }
            LoadingTextLine tl = new LoadingTextLine(loadingString, id, hasPercent);
            _loadingTextLines.Add(tl);
        }

        /// <summary>
        /// Every line whose id equals the given one is updated, so duplicate ids all change
        /// together. Lines with a null id never match, and an unknown id changes nothing.
        /// </summary>
        public static void SetLoadingTextLinePercent(string id, int percent)
        {
            if (_loadingTextLines == null)
            {
                return;
            }
            foreach(LoadingTextLine tl in _loadingTextLines)
            {
                if (tl.GetID() != null && tl.GetID() == id)
                {
                    tl.SetPercent(percent);
                }
            }
        }

        /// <summary>
        /// Replaces the text and the percentage flag but keeps the stored percent and finished
        /// state, so a reused line may show its old percentage straight away.
        /// </summary>
        public static void SetLoadingTextLine(string id, string message, bool hasPercent)
        {
            if (_loadingTextLines == null)
            {
                return;
            }
            foreach (LoadingTextLine tl in _loadingTextLines)
            {
                if (tl.GetID() != null && tl.GetID() == id)
                {
                    tl.SetMessage(message, hasPercent);
                }
            }
        }

        /// <summary>
        /// Marks matching lines finished, which drops their percentage and makes Draw add a check
        /// mark beside them.
        /// </summary>
        public static void FinishTextLine(string id)
        {
            if (_loadingTextLines == null)
            {
                return;
            }
            foreach (LoadingTextLine tl in _loadingTextLines)
            {
                if (tl.GetID() != null && tl.GetID() == id)
                {
                    tl.SetFinished(true);
                }
            }
        }
    }

    /// <summary>
    /// One progress row: a message, an optional id for later lookups, an optional percentage and a
    /// finished flag.
    /// </summary>
    class LoadingTextLine
    {
        string _message;
        bool _hasPercent;
        int _percent;
        string _id;
        bool _finished;
        
        public LoadingTextLine(string message, string id, bool hasPercent)
        {
            _message = message;
            _id = id;
            _hasPercent = hasPercent;
        }

        public void SetMessage(string message, bool hasPercent)
        {
            _message = message;
            _hasPercent = hasPercent;
        }

        /// <summary>
        /// The percentage shows only while the line is unfinished. For example, "Loading (45%)"
        /// becomes plain "Loading" once SetFinished(true) is called.
        /// </summary>
        public string GetCompiledTextLine()
        {
            if (_hasPercent && !_finished)
            {
                return _message + " (" + _percent + "%)";
            }
            return _message;
        }

        public void SetPercent(int percent)
        {
            _percent = percent;
        }

        public void SetFinished(bool finished)
        {
            _finished = finished;
        }

        public bool IsFinished()
        {
            return _finished;
        }

        public string GetID()
        {
            return _id;
        }
    }
}
