/*
 * Shows a loading screen while a map is generated or read on a thread pool worker, then hands the
 * finished map to a new GameState. CreateNewMap or LoadMap set the title and queue the work
 * through RunInBackground. The worker stores the result in _loadedMap and then sets the volatile
 * _finished flag, which Update polls each frame before switching states. Progress lines live in
 * one static list shared by every instance: the worker writes them through the static helpers and
 * Draw copies them under the list's lock. Initialize empties that list, so any lines added before
 * it runs are lost.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities;
using SignsOfLife.IO;
using SignsOfLife.Maps;

namespace SignsOfLife.States
{
    /// <summary>
    /// Loading screen shown while a world is generated or read from the save. The work runs on a
    /// thread pool thread and reports its steps through the static text-line helpers; when it is
    /// done the map and the player go to a new GameState.
    /// </summary>
    internal class MapLoadingState : State
    {
        /// <summary>
        /// Static so the loading work can report progress without a reference to the screen. Every
        /// access locks on the list itself, because the worker adds and changes lines while the
        /// game thread draws them.
        /// </summary>
        private static List<LoadingTextLine> _loadingTextLines = new List<LoadingTextLine>();

        private SpriteBatch _spriteBatch;
        private Texture2D _backgroundTexture;
        private Texture2D _checkTexture;
        private bool _isHost;
        private string _title = "Loading";
        /// <summary>
        /// Volatile because the worker sets it and Update reads it on the game thread. It is
        /// written after _loadedMap, so a reader that sees true also sees the stored map.
        /// </summary>
        private volatile bool _finished;
        private Map _loadedMap;
        /// <summary>
        /// Passed to GameState to say whether the map was just generated rather than read from a
        /// save.
        /// </summary>
        private bool _newMap;
        /// <summary>
        /// _periodTimeMS collects frame time. Each time it passes 200 ms, _numPeriods steps through
        /// 0, 1, 2, 3 and back to 0, which is the number of dots drawn after the title.
        /// </summary>
        private float _periodTimeMS;
        private int _numPeriods;

        public MapLoadingState(bool isHost)
        {
            _isHost = isHost;
        }

        public override void Initialize()
        {
            base.Initialize();
            _spriteBatch = new SpriteBatch(SpaceGame.GetGraphicsDevice());
            // The list outlives each screen, so lines from an earlier load are dropped here.
            lock (_loadingTextLines)
            {
                _loadingTextLines.Clear();
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();
            _backgroundTexture = ContentHandler.GetTexture("Sprites/Background/stars_new_cropped");
            _checkTexture = ContentHandler.GetTexture("Sprites/check");
        }

        public override void Start()
        {
            base.Start();
            SpaceGame.GameRunning = false;
        }

        public override void Dispose()
        {
            _spriteBatch.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Appends a line from the loading work. The id is what SetLoadingTextLinePercent and
        /// FinishTextLine match on, and hasPercent is handed to the line.
        /// </summary>
        public static void AddLoadingTextLine(string text, string id, bool hasPercent = false)
        {
            lock (_loadingTextLines)
            {
                _loadingTextLines.Add(new LoadingTextLine(text, id, hasPercent));
            }
        }

        public static void SetLoadingTextLinePercent(string id, int percent)
        {
            lock (_loadingTextLines)
            {
                foreach (LoadingTextLine line in _loadingTextLines)
                {
                    // Every line with a matching id is changed, so lines that share an id update
                    // together. An unknown id changes nothing, and a null id never matches.
                    if (line.GetID() != null && line.GetID() == id)
                    {
                        line.SetPercent(percent);
                    }
                }
            }
        }

        public static void FinishTextLine(string id)
        {
            lock (_loadingTextLines)
            {
                foreach (LoadingTextLine line in _loadingTextLines)
                {
                    if (line.GetID() != null && line.GetID() == id)
                    {
                        line.SetFinished(true);
                    }
                }
            }
        }

        /// <summary>
        /// Generates a new world in the current universe for SpaceGame._playerEntity, who starts
        /// at its spawn point.
        /// </summary>
        public void CreateNewMap(string worldName, MapSize mapSize, MapGenType mapGenType, int hostility = 1, bool save = true)
        {
            _title = "Creating " + worldName;
            _newMap = true;
            // Read on the calling thread before the work is queued; with no universe set, the new
            // map goes into the sandbox universe.
            string universeName = SaveHandler.UniverseName ?? "sandbox";
            RunInBackground(delegate
            {
                AddLoadingTextLine("Generating " + worldName, "generating", false);
                Map map = SpaceGame.CreateNewMap(worldName, mapSize, mapGenType, hostility, universeName, save);
                map.Name = worldName;
                FinishTextLine("generating");
                // The player is placed before the map is returned, so GameState receives a player
                // already standing at the spawn. With no player entity, PlaceAtSpawn does nothing.
                PlaceAtSpawn(SpaceGame._playerEntity, map);
                return map;
            });
        }

        /// <summary>
        /// Reads a saved world; the player keeps the position saved on this map, or starts at the
        /// spawn point when the save was made elsewhere.
        /// </summary>
        public void LoadMap(MapData mapData)
        {
            _title = "Loading " + mapData._mapName;
            _newMap = false;
            RunInBackground(delegate
            {
                // The universe is switched on the worker before the world is read from its data.
                SaveHandler.UniverseName = mapData._universeName;
                Map map = SpaceGame.LoadWorldFromData(mapData);
                PlayerEntity player = SpaceGame._playerEntity;
                // A different LastMapName means the saved coordinates belong to another map, so
                // the player goes to this map's spawn. A matching name keeps the saved position.
                if (player != null && player.LastMapName != map.Name)
                {
                    PlaceAtSpawn(player, map);
                }
                return map;
            });
        }

        /// <summary>
        /// Puts the player's feet on the map's spawn point; a map without one spawns on the first
        /// solid tile below the sky in the middle column.
        /// </summary>
        private static void PlaceAtSpawn(PlayerEntity player, Map map)
        {
            if (player == null)
            {
                return;
            }
            // A zero spawn point counts as none. The scan walks down the middle column until it
            // finds a tile that isn't air, stopping at the last row if the whole column is open.
            // For example, 200 columns with air in rows 0 to 41 give tileX 100 and tileY 42. With
            // the code's 32 units per tile, that makes a spawn of (3216, 1344), the centre of that
            // tile's top edge.
            if (map._spawnPoint == Vector2.Zero)
            {
                int tileX = map.GetNumCols() / 2;
                int tileY = 0;
                while (tileY < map.GetNumRows() - 1 && map.GetTileUnsafe(tileX, tileY).IsAir())
                {
                    tileY++;
                }
                // Stored on the map, so later calls find a non-zero spawn and skip the scan.
                map._spawnPoint = new Vector2(tileX * 32 + 16, tileY * 32);
            }
            // Converts the feet point to the top-left corner by moving half the width left and the
            // full height up. For example, spawn (3216, 1344) with a 37-wide, 112-tall player
            // gives X 3197.5 and Y 1232.
            player.X = map._spawnPoint.X - player.Width / 2f;
            player.Y = map._spawnPoint.Y - player.Height;
        }

        private void RunInBackground(Func<Map> work)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                // The worker uses invariant culture, so number formatting and parsing during
                // generation or loading doesn't follow the user's locale.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                try
                {
                    // The map is assigned before _finished is set, and Update relies on that
                    // order.
                    _loadedMap = work();
                    _finished = true;
                }
                catch (Exception e)
                {
                    // On an exception _finished stays false, so the loading screen remains. The
                    // exception is written to the log and kept in SpaceGame.DEBUG_EXCEPTION.
                    Logger.WriteLine("Map loading failed: " + e);
                    SpaceGame.DEBUG_EXCEPTION = e;
                }
            });
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            _periodTimeMS += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_periodTimeMS > 200f)
            {
                _periodTimeMS = 0f;
                _numPeriods = (_numPeriods + 1) % 4;
            }
            // Checking _loadedMap as well keeps a null result from starting a GameState. Clearing
            // _finished makes the switch happen only once.
            if (_finished && _loadedMap != null)
            {
                _finished = false;
                SpaceGame.SetState(new GameState(_loadedMap, SpaceGame._playerEntity, _newMap, _isHost));
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpaceGame.GetGraphicsDevice().Clear(Color.Black);
            Vector2 center = new Vector2(SpaceGame.SCREEN_WIDTH / 2, SpaceGame.SCREEN_HEIGHT / 2);

            _spriteBatch.Begin();
            // Cover scaling: the larger of the two ratios fills the screen both ways and crops the
            // overflow. For example, a 1920x1080 screen over a 1000x1000 texture uses 1.92, with
            // the texture's centre drawn at the screen centre.
            float scale = Math.Max((float)SpaceGame.SCREEN_WIDTH / _backgroundTexture.Width, (float)SpaceGame.SCREEN_HEIGHT / _backgroundTexture.Height);
            _spriteBatch.Draw(_backgroundTexture, center, _backgroundTexture.Bounds, Color.White, 0f, new Vector2(_backgroundTexture.Width / 2, _backgroundTexture.Height / 2), scale, SpriteEffects.None, 0f);

            Vector2 titleSize = ContentHandler.SpriteFontLarge.MeasureString(_title);
            // Centring uses the title without dots, so the text doesn't shift as dots appear. It
            // sits 40 above the centre, with x rounded to whole pixels.
            _spriteBatch.DrawString(ContentHandler.SpriteFontLarge, _title + new string('.', _numPeriods), center + new Vector2((int)(-titleSize.X / 2), -40), Color.Cyan);

            int lineHeight = ContentHandler.GetSpriteFontHeight(ContentHandler.SpriteFont);
            LoadingTextLine[] lines;
            lock (_loadingTextLines)
            {
                // The copy is taken under the lock so the worker can keep adding lines while this
                // frame draws without the lock being held.
                lines = _loadingTextLines.ToArray();
            }
            for (int i = 0; i < lines.Length; i++)
            {
                string text = lines[i].GetCompiledTextLine();
                Vector2 size = ContentHandler.SpriteFont.MeasureString(text);
                // Lines stack downward from the screen centre, starting on the centre line, each
                // centred horizontally.
                Vector2 position = center + new Vector2((int)(-size.X / 2), i * lineHeight);
                _spriteBatch.DrawString(ContentHandler.SpriteFont, text, position, Color.Cyan);
                if (lines[i].IsFinished())
                {
                    // A finished line gets a check mark 5 pixels to the right of its text, centred
                    // vertically in the line's row.
                    _spriteBatch.Draw(_checkTexture, new Vector2((int)(position.X + size.X + 5), (int)(position.Y + lineHeight / 2 - _checkTexture.Height / 2)), Color.Cyan);
                }
            }
            _spriteBatch.End();
        }
    }
}
