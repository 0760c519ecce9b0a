/*
 * Static audio service for the game: it drives XACT sound effects through one audio engine, wave
 * bank and sound bank, and background music through MediaPlayer. Initialize must run first. A
 * failure there, or any exception in Update, clears SpaceGame.AUDIO_ENABLED, which every public
 * entry point checks before touching audio. Each frame Update pumps the engine and watches the
 * MediaPlayer state captured by the event handlers. It then plays a song a pool thread has
 * finished loading, or asks PlayRandomSong to pick one, expires persistent cues, fades song
 * credits and adjusts music around an active boombox. Songs are registered through AddSongData,
 * chosen by location and time of day, and credited on screen by Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Materials;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Types;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FontStashSharp;

namespace SignsOfLife.Audio
{
    /// <summary>
    /// All state is static, so there is a single shared audio system even though Initialize and the
    /// MediaPlayer handlers are instance members.
    /// </summary>
    class AudioHandler
    { 
        private const int RAND_SONG_DELAY_MIN_MS = 10000; // 10 seconds
        private const int RAND_SONG_DELAY_MAX_MS = 20000; // 20 second
        private const int FADE_IN_TIME           = 10000;
        private const int FADE_OUT_TIME          = 10000;
        /// <summary>
        /// Created by Initialize and disposed by CleanUp; every sound bank cue and category lookup
        /// depends on it.
        /// </summary>
        private static AudioEngine _soundFXEngine;
        private static WaveBank _soundFXWaveBank;
        private static SoundBank _soundFXSoundBank;
       
        private static float _musicVolumePercent = 1.0f;

        /// <summary>
        /// Shared emitter reused by the distance-based calls: it is moved along the z axis to the
        /// sound's distance, so only distance from the listener, not direction, shapes attenuation.
        /// </summary>
        private static AudioEmitter _audioEmitter;
        private static AudioListener _audioListener;

        private static int _curFadeInTime            = 0;
        private static int _nextPlaySongDelayMS      = 0;
        private static int _curPlaySongDelayTimeMS   = 0;

        /// <summary>
        /// Master list of every registered song, read by PlayRandomSong and
        /// PlayGenuinelyRandomSong; AddSongData also files songs into the day, dawn, night and dusk
        /// lists by their Time field.
        /// </summary>
        private static List<SongData> _songDatas = new List<SongData>();
        private static List<SongData> _daySongs = new List<SongData>();
        private static List<SongData> _dawnSongs = new List<SongData>();
        private static List<SongData> _nightSongs = new List<SongData>();
        private static List<SongData> _duskSongs = new List<SongData>();
        /// <summary>
        /// _curSong is written by the loader thread, and _newSongLoaded tells Update on the main
        /// thread that the song is ready to play.
        /// </summary>
        private static Song    _curSong = null;
        private static SongData _curSongData = null;
        private static bool    _newSongLoaded = false;

        /// <summary>
        /// Credits fade: the alpha climbs while the remaining display time is positive and falls
        /// after it, and the remaining time is reset to _songDisplayTime (6000 ms) whenever a song
        /// starts.
        /// </summary>
        private static float   _songCreditsAlpha   = 0.0f;
        private static float   _songDisplayTime    = 6000.0f;
        private static float   _songCreditsDisplayTimeRemaining = 0.0f;

        public static SongData _titleScreenSongData;

        #region Audio Editor Stuffs
        private static AmbienceHandler _ambienceHandler;

        /// <summary>
        /// Cues kept alive only while callers keep refreshing them through UpdatePersistentCue;
        /// Update stops and disposes the ones whose timers run out.
        /// </summary>
        private static List<PersistentCue> _persistentCues = new List<PersistentCue>();

        /// <summary>
        /// Only one boombox plays at a time. These four fields are set together by
        /// PlaySongOnBoombox and cleared together wherever boombox playback ends.
        /// </summary>
        public static Boombox _curActiveBoombox = null;
        private static AudioListener _boomboxAudioListener = null;
        public static Cue _curActiveBoomboxCue = null;
        private static AudioEmitter _boomboxAudioEmitter = null;

        /// <summary>
        /// Extra factor applied to every MediaPlayer volume this class computes.
        /// </summary>
        public static float GlobalMusicMultiplayer = 1.0f;
        /// <summary>
        /// Holds upper-cased cue names, so the matches made in PlaySoundFX and in the cue overload
        /// of PlayPositionalSoundFX ignore case.
        /// </summary>
        private static List<string> _ignoreSounds = new List<string>();

        /// <summary>
        /// True while the pool thread is loading a song; Update will neither start nor pick music
        /// while it is set.
        /// </summary>
        public static bool _loadingSong = false;

        /// <summary>
        /// Instances registered by other code so that CleanUp can stop them and forget them.
        /// </summary>
        private static List<SoundEffectInstance> _loopingInstances = new List<SoundEffectInstance>();

        /// <summary>
        /// Stops every sound this class tracks: the Default category, the boombox cue and the
        /// looping instances. It then disposes the engine, so Initialize has to build a new one
        /// before cues are used again.
        /// </summary>
        public static void CleanUp()
        {
            AudioCategory defaultCategory = _soundFXEngine.GetCategory("Default");
            defaultCategory.Stop(AudioStopOptions.Immediate);

            if (_curActiveBoomboxCue != null)
            {
                if (_curActiveBoomboxCue.IsPlaying)
                {
                    _curActiveBoomboxCue.Stop(AudioStopOptions.Immediate);
                }
            }
            _curActiveBoombox = null;
            _boomboxAudioEmitter = null;
            _boomboxAudioListener = null;
            _curActiveBoomboxCue = null;
            _loadingSong = false;

            // Stop(true) ends each playing instance immediately; the list is emptied afterwards
            // either way.
            foreach (SoundEffectInstance loopingInstance in _loopingInstances)
            {
                if (loopingInstance.State == SoundState.Playing)
                {
                    loopingInstance.Stop(true);
                }
            }
            _loopingInstances.Clear();

            _soundFXEngine.Dispose();
        }

        public static void AddLoopingInstance(SoundEffectInstance loopingInstance)
        {
            _loopingInstances.Add(loopingInstance);
        }
        
        /// <summary>
        /// Names are stored upper-cased and only once, so adding the same name in any casing leaves
        /// a single entry.
        /// </summary>
        public static void AddIgnoreSound(string soundName)
        {
            string soundNameSearch = soundName.ToUpper();
            if (!_ignoreSounds.Contains(soundNameSearch))
            {
                _ignoreSounds.Add(soundNameSearch);
            }
        }
        #endregion

        /// <summary>
        /// Builds the engine, banks, shared emitter and listener, and hooks the MediaPlayer events.
        /// If any step throws, audio is switched off for the session and the exception is only
        /// logged.
        /// </summary>
        public void Initialize()
        {
            #region Audio Editor Stuffs
            _songStartTime = DateTime.Now;
            #endregion
            try
            {
                _nextPlaySongDelayMS = MathUtils.random.Next(RAND_SONG_DELAY_MIN_MS, RAND_SONG_DELAY_MAX_MS);

                _soundFXEngine = new AudioEngine("Content\\Audio\\SOL_SoundFX.xgs");

                _soundFXWaveBank = new WaveBank(_soundFXEngine, "Content\\Audio\\Wave Bank.xwb");

                _soundFXSoundBank = new SoundBank(_soundFXEngine, "Content\\Audio\\Sound Bank.xsb");

                _audioEmitter  = new AudioEmitter();
                _audioListener = new AudioListener();

                AudioCategory soundFXCategory = _soundFXEngine.GetCategory("Default");
                // The Default category volume is set to 3.0; CleanUp stops this same category.
                soundFXCategory.SetVolume(3.0f);

                // Song descriptor for the title screen, kept public for callers; its 0.35 modifier
                // scales MediaPlayer volume when it plays.
                _titleScreenSongData = new SongData() { Author = "Alex Sample", Path = "Audio/Music/Landing", Name = "Landing", VolumeModifier = 0.35f };
                    
                    
                // Hook to the MediaPlayer events to keep track of its state.
                MediaPlayer.MediaStateChanged += MediaPlayer_MediaStateChanged;
                MediaPlayer.ActiveSongChanged += MediaPlayer_ActiveSongChanged;

                _ambienceHandler = new AmbienceHandler();
                _loadingSong = false;
            }
            catch (Exception e)
            {
                SpaceGame.AUDIO_ENABLED = false;
                Logger.WriteLine("Audio disabled, " + e.ToString());
            }
        }

        /// <summary>
        /// _mediaState mirrors MediaPlayer.State and is refreshed only by the two event handlers
        /// below, so Update reads it instead of querying the player. _stuckTime accumulates game
        /// time during which playback stays near its start.
        /// </summary>
        private static MediaState _mediaState = MediaState.Stopped;
        private static TimeSpan _stuckTime = TimeSpan.Zero;
        private void MediaPlayer_MediaStateChanged(object sender, EventArgs e)
        {
            _mediaState = MediaPlayer.State;
        }
        private void MediaPlayer_ActiveSongChanged(object sender, EventArgs e)
        {
            _mediaState = MediaPlayer.State;
        }

        /// <summary>
        /// Keeps a looping or held cue alive across frames: callers pass back the cue returned last
        /// time, on every frame they want it to continue. A cue still tracked in _persistentCues
        /// gets its timer reset to the full 150 ms; an unknown or null cue is replaced by a freshly
        /// played, tracked one. When audio is off or the source is beyond 1500 units, the method
        /// returns null without refreshing, so the tracked cue expires in Update.
        /// </summary>
        public static Cue UpdatePersistentCue(Cue cue, string cueName, float distance, bool attenuateDistance = true)
        {
            if (distance > 1500.0f)
            {
                return null;
            }

            if (!SpaceGame.AUDIO_ENABLED)
            {
                return null;
            }

            // We have an existing cue
            if (cue != null)
            {
                // Validate that it's even still running..
                bool found = false;
                foreach (PersistentCue persCue in _persistentCues)
                {
                    if (persCue._cue == cue)
                    {
                        persCue._timeRemaining = persCue._maxTimeRemaining;
                        found = true;
                    }
                }
                // A cue that Update has already expired and disposed is no longer in the list, so
                // a new one is created rather than reusing it.
                if (!found)
                    cue = null; // Couldn't find the existing _cue..
            }

            // We don't have a persistent cue, or we killed the one we did have..
            if (cue == null)
            {
                cue = GetCue(cueName);

                if (attenuateDistance)
                {
                    _audioEmitter.Position = new Vector3(0, 0, distance);
                    cue.Apply3D(_audioListener, _audioEmitter);
                }

                // Track this cue!
                PersistentCue persistentCue = new PersistentCue(cue);
                _persistentCues.Add(persistentCue);
                cue.Play();
            }

            // If we're paused, resume..
            if (cue != null && cue.IsPaused)
            {
                // A cue paused through PauseCue is resumed by the next refresh.
                cue.Resume();
            }

            // Reapplied on every call so the cue follows a changing distance; with
            // attenuateDistance false the positioning is skipped entirely.
            if (attenuateDistance)
            {
                _audioEmitter.Position = new Vector3(0, 0, distance);
                cue.Apply3D(_audioListener, _audioEmitter);
            }

            return cue;
        }

        /// <summary>
        /// Plays a one-shot cue attenuated by the straight-line distance from the player's center
        /// to emitPosition. Sounds are allowed on the start menu, otherwise only while the game is
        /// running. Anything over 1500 units away returns null without playing. The ignore list is
        /// not consulted here.
        /// </summary>
        public static Cue PlayPositionalSoundFX(string cueName, Vector2 emitPosition, float ignorethis = 0.0f)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return null;
            }

            if (!(SpaceGame.GetState() is States.StartMenuState))
            {
                if (!SpaceGame.GameRunning)
                {
                    return null;
                }
            }

            Vector2 emitterPlayerPosition = SpaceGame._playerEntity.CurGlobalCenter;
            float distance = (float)(GeomUtils.distance(emitterPlayerPosition.X, emitterPlayerPosition.Y, emitPosition.X, emitPosition.Y));
            if (distance > 1500.0f)
            {
                return null;
            }

            Cue cue = _soundFXSoundBank.GetCue(cueName);

            // Example: a source 300 units away puts the emitter at (0, 0, 300), measured against
            // the shared listener.
            _audioEmitter.Position = new Vector3(0, 0, distance);
            cue.Apply3D(_audioListener, _audioEmitter);
            
            cue.Play();
            return cue;
        }

        /// <summary>
        /// Passes speed into the cue's SoundFXSpeed variable before playing. The shared emitter is
        /// used at whatever position the last positional call left it.
        /// </summary>
        public static void PlayVelocitySoundFX(string cueName, float speed)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }

            if (!(SpaceGame.GetState() is States.StartMenuState))
            {
                if (!SpaceGame.GameRunning)
                {
                    return;
                }
            }

            Cue cue = _soundFXSoundBank.GetCue(cueName);

            cue.SetVariable("SoundFXSpeed", speed);
            cue.Apply3D(_audioListener, _audioEmitter);
            cue.Play();
        }

        /// <summary>
        /// Returns a new, unplayed cue, or null when audio is disabled, so callers must handle
        /// null.
        /// </summary>
        public static Cue GetCue(string cueName)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return null;
            }

            return _soundFXSoundBank.GetCue(cueName);
        }

        /// <summary>
        /// Plays an already-created cue from a caller-owned emitter. It returns the shared listener
        /// on success, and null when audio is off or the cue's name is on the ignore list;
        /// PlaySongOnBoombox uses that null to detect a refused cue.
        /// </summary>
        public static AudioListener PlayPositionalSoundFX(Cue cue, AudioEmitter audioEmitter, float ignorethis = 0.0f)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return null;
            }

            if (_ignoreSounds.Contains(cue.Name.ToUpper()))
            {
                return null;
            }

            cue.Apply3D(_audioListener, audioEmitter);

            cue.Play();
            return _audioListener;
        }

        /// <summary>
        /// Plays a non-positional one-shot under the same start-menu or game-running rule as the
        /// positional version. Names on the ignore list are skipped. Returns the playing cue or
        /// null.
        /// </summary>
        public static Cue PlaySoundFX(string cueName)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return null;
            }

            if (!(SpaceGame.GetState() is States.StartMenuState))
            {
                if (!SpaceGame.GameRunning)
                {
                    return null;
                }
            }

            if(_ignoreSounds.Contains(cueName.ToUpper()))
            {
                return null;
            }

            Cue cue = _soundFXSoundBank.GetCue(cueName);
            cue.Play();
            return cue;
        }

        public static void LoadContent()
        {
        }

        public static void TempPlayFlare()
        {
        }

        /// <summary>
        /// Per-frame step in this order: ambience and engine, then the music watchdog and start
        /// logic, persistent cue expiry, the credits fade and boombox handling. Any exception along
        /// the way switches audio off for the rest of the session.
        /// </summary>
        public static void Update(GameTime gameTime, Map map)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }

            try
            {
                _ambienceHandler.Update(gameTime, map);

                _soundFXEngine.Update();

                // Watchdog: if playback reports Playing but its position stays under 2 seconds for
                // more than 3 seconds of game time, the player is stopped. Once _mediaState
                // returns to Stopped, the start logic below picks music again.
                if (_mediaState == MediaState.Playing)
                {
                    if (MediaPlayer.PlayPosition.TotalSeconds < 2.0f)
                    {
                        _stuckTime += gameTime.ElapsedGameTime;
                        if (_stuckTime.TotalSeconds > 3.0f)
                        {
                            Logger.WriteLine("Restarting Music, Something Went Wrong.");
                            StopMediaPlayer();
                        }
                    }
                    else
                    {
                        _stuckTime = TimeSpan.Zero;
                    }
                }
                else
                {
                    _stuckTime = TimeSpan.Zero;
                }
                // Music!

                if (IO.Settings.MusicVolume <= 0)
                {
                    // A music setting of 0 or less stops playback, and the start condition below
                    // also requires the setting to be above 0, so music stays off.
                    if (_mediaState != MediaState.Stopped)
                    {
                        StopMediaPlayer();
                    }
                }
                // Music starts only when the window has focus, nothing is playing, no earlier
                // music failure is recorded and no load is in flight. A finished load is played;
                // otherwise a new song is chosen, which loads on a pool thread and plays on a
                // later frame.
                if (IO.Settings.MusicVolume > 0 && SpaceGame.HasFocus() && _mediaState == MediaState.Stopped && !SpaceGame.MUSIC_PROBLEM_DETECTED && !_loadingSong)
                {
                    if (_newSongLoaded)
                    {
                        _loadingSong = false;
                        _newSongLoaded = false;
                        if (_curSong != null)
                        {
                            _songStartTime = DateTime.Now;

                            Console.WriteLine("Not Null Song: " + _curSong.Name);
                            
                            try
                            {
                                MediaPlayer.Stop();
                                // Example: VolumeModifier 0.35, MusicVolume 11 and multiplier 1
                                // give 0.35 * 1.0 * 1 = 0.35; MusicVolume 5.5 halves this to
                                // 0.175.
                                MediaPlayer.Volume = (_curSongData.VolumeModifier) * ((IO.Settings.MusicVolume / 11.0f)) * GlobalMusicMultiplayer;

                                MediaPlayer.Play(_curSong);
                                // Restarting the countdown makes the credits fade in for the new
                                // song.
                                _songCreditsDisplayTimeRemaining = _songDisplayTime;
                            }
                            catch (Exception e)
                            {
                                Logger.WriteLine("Song Null: " + e.ToString());
                                // A failure here sets MUSIC_PROBLEM_DETECTED, which blocks every
                                // later song start.
                                SpaceGame.MUSIC_PROBLEM_DETECTED = true;
                            }
                        }
                    }
                    else
                    {
                        Console.WriteLine("Playing Random Song");
                        PlayRandomSong(map);
                    }
                }
                
                // Persistent Cues!
                for (int i = _persistentCues.Count - 1; i >= 0; i--)
                {
                    // The loop runs backwards so that RemoveAt does not skip the element following
                    // a removed one.
                    PersistentCue persCue = _persistentCues[i];

                    // Each frame subtracts the elapsed milliseconds; a cue not refreshed by
                    // UpdatePersistentCue within 150 ms is stopped, disposed and dropped.
                    persCue.Update(gameTime);

                    // If time has run out, kill it!
                    if (persCue._timeRemaining <= 0)
                    {
                        if (persCue._cue.IsPlaying)
                        {
                            persCue._cue.Stop(AudioStopOptions.Immediate);
                        }
                        persCue._cue.Dispose(); // Dispose is important! We leak memory without.
                        _persistentCues.RemoveAt(i);
                    }
                }
                #region Fade In and Song Credits
                // Example: alpha changes by 0.5 per second. At 60 frames per second (about 16.7 ms
                // per frame) it grows about 0.0083 a frame, so it takes 2 seconds to go from 0 to
                // 1. The 6000 ms display time therefore covers the fade-in plus about 4 seconds at
                // full alpha.
                _songCreditsDisplayTimeRemaining -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                float addAlpha = (float)gameTime.ElapsedGameTime.TotalSeconds * 0.5f;
                if (_songCreditsDisplayTimeRemaining > 0)
                {
                    if (_songCreditsAlpha < 1)
                    {
                        _songCreditsAlpha += addAlpha;
                        if (_songCreditsAlpha > 1.0f)
                            _songCreditsAlpha = 1.0f;
                    }
                }
                else
                {
                    if (_songCreditsAlpha > 0)
                    {
                        _songCreditsAlpha -= addAlpha;
                        if (_songCreditsAlpha < 0)
                            _songCreditsAlpha = 0.0f;
                    }

                }
                #endregion

                // Runs last so it can override the MediaPlayer volume set above, either with
                // boombox ducking or with the gradual restore.
                HandleActiveBoombox(gameTime);
            }
            catch (Exception e)
            {
                SpaceGame.AUDIO_ENABLED = false;
            }
        }

        #region Audio Editor Stuffs
        /// <summary>
        /// Starts a cue on a boombox and makes it the one active boombox, with its own emitter and
        /// a timer reset to 0. If PlayPositionalSoundFX refuses the cue (audio off or an ignored
        /// name), all boombox fields are cleared again. Otherwise the cue is stopped and played
        /// once more, and HandleActiveBoombox positions it each frame.
        /// </summary>
        public static void PlaySongOnBoombox(Boombox boombox, string cueString)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }

            _boomboxTimeMS = 0.0f;
            _curActiveBoombox = boombox;
            _curActiveBoomboxCue = GetCue(cueString);

            _boomboxAudioEmitter = new AudioEmitter();

            _boomboxAudioListener = PlayPositionalSoundFX(_curActiveBoomboxCue, _boomboxAudioEmitter); // Kickstart it
            if (_boomboxAudioListener == null)
            {
                _curActiveBoombox = null;
                _curActiveBoomboxCue = null;
                _boomboxAudioEmitter = null;
                return;
            }

            _curActiveBoomboxCue.Stop(AudioStopOptions.Immediate);
            _curActiveBoomboxCue.Play();
        }

        /// <summary>
        /// While a boombox is active, this locates it, places its cue by distance from the player
        /// and lowers the music as the player approaches. With no active boombox, it eases the
        /// music volume back up toward the normal target.
        /// </summary>
        static private void HandleActiveBoombox(GameTime gameTime)
        {
            
            if (_curActiveBoombox != null && _curActiveBoomboxCue != null)
            {
                // A destroyed boombox ends playback and clears all boombox state.
                if (_curActiveBoombox.IsDead)
                {
                    _curActiveBoombox = null;

                    if (_curActiveBoomboxCue != null)
                    {
                        if (_curActiveBoomboxCue.IsPlaying)
                        {
                            _curActiveBoomboxCue.Stop(AudioStopOptions.Immediate);
                        }
                    }
                    _curActiveBoombox = null;
                    _boomboxAudioEmitter = null;
                    _boomboxAudioListener = null;
                    _curActiveBoomboxCue = null;
                    return;
                }
                _boomboxTimeMS += gameTime.ElapsedGameTime.TotalMilliseconds;
                Vector2 globalCenter = Vector2.Zero;
                Container rootContainer = _curActiveBoombox.GetRootContainer();
                bool found = false;
                // Position resolution works in three cases. A boombox in the world uses its own
                // center. One inside an Inventory plays from the player. One inside another
                // container uses that container's item if that item is in the world. If none
                // applies, found stays false and nothing is updated this frame.
                if (_curActiveBoombox.IsInWorld)
                {
                    globalCenter = _curActiveBoombox.CurGlobalCenter;
                    found = true;
                }
                else if (rootContainer != null)
                {
                    if (rootContainer is Inventory)
                    {
                        globalCenter = SpaceGame._playerEntity.CurGlobalCenter;
                        found = true;
                    }
                    else
                    {
                        InventoryItem parent = rootContainer.GetPhysicalItem();
                        if (parent != null && parent.IsInWorld)
                        {
                            globalCenter = parent.CurGlobalCenter;
                            found = true;
                        }
                    }
                }

                if (found)
                {
                    float distance = (float)(GeomUtils.distance(SpaceGame._playerEntity.CurGlobalCenter.X, SpaceGame._playerEntity.CurGlobalCenter.Y, globalCenter.X, globalCenter.Y));
                    if (_curActiveBoomboxCue != null)
                    {
                        // A cue that ended is replayed while less than 60 seconds have passed
                        // since it started on the boombox. After that it is left stopped, and
                        // distance becomes float.MaxValue, so the volume factor below saturates at
                        // 1 and the emitter sits as far away as possible.
                        if (_curActiveBoomboxCue.IsStopped || _curActiveBoomboxCue.IsStopping)
                        {
                            if (_boomboxTimeMS < 60.0f * 1000.0f)
                            {
                                _curActiveBoomboxCue.Play();
                                return;
                            }
                            else
                            {
                                distance = float.MaxValue; // don't trigger the loop.. don't! we're already started over..
                            }
                        }
                    }

                    // Blocked line of sight raises an extra distance by 100 units per second up to
                    // 300, and a clear view lowers it at the same rate down to 0. Occlusion
                    // therefore fades in and out over up to 3 seconds rather than jumping.
                    if (!SpaceGame._playerEntity._map.IsLineOfSight(globalCenter, SpaceGame._playerEntity.CurGlobalCenter))
                    {
                        _overrideDistance += (float)(SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 100;
                        if (_overrideDistance > 300.0f)
                        {
                            _overrideDistance = 300.0f;
                        }
                    }
                    else
                    {
                        _overrideDistance -= (float)(SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 100;
                        if (_overrideDistance <= 0.0f)
                        {
                            _overrideDistance = 0.0f;
                        }
                    }

                    // Music ducks near the boombox. Example: at an effective distance of 250 the
                    // factor is min(250 / 500, 1) - 0.25 = 0.25, and from 500 onward it is 0.75;
                    // this factor is multiplied by the usual song, setting and global factors.
                    MediaPlayer.Volume = (Math.Min((distance + _overrideDistance) / 500.0f, 1.0f) - 0.25f) * (_curSongData.VolumeModifier) * ((IO.Settings.MusicVolume / 11.0f)) * GlobalMusicMultiplayer;
                    _boomboxAudioEmitter.Position = new Vector3(0, 0, distance + _overrideDistance);
                    _curActiveBoomboxCue.Apply3D(_boomboxAudioListener, _boomboxAudioEmitter);
                    return;
                }
            }
            else
            {
                // The target is the normal song volume. Below it, the volume rises by a quarter of
                // its current value per second, capped at the target. Example: 0.2 with a 16 ms
                // frame becomes 0.2 + 0.016 / 4 * 0.2 = 0.2008. Above the target, the volume is
                // written back unchanged.
                float baseTargetVolume = (_curSongData.VolumeModifier) * ((IO.Settings.MusicVolume / 11.0f)) * GlobalMusicMultiplayer;
                float curSongVolume = MediaPlayer.Volume;
                if (curSongVolume < baseTargetVolume)
                {
                    curSongVolume += (float)(SpaceGame._curGameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 / 4.0) * curSongVolume;
                    if(curSongVolume > baseTargetVolume)
                    {
                        curSongVolume = baseTargetVolume;
                    }
                    
                }
                MediaPlayer.Volume = curSongVolume;
            }
        }
        #endregion

        /// <summary>
        /// Draws the current song's title and author in cyan near the bottom-left, scaled by
        /// _songCreditsAlpha, inside its own Begin/End batch. Nothing is drawn once the alpha
        /// reaches 0.
        /// </summary>
        public static void Draw(SpriteBatch spriteBatch)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }

            if (_songCreditsAlpha > 0)
            {
                spriteBatch.Begin();

                Graphics.DrawString(spriteBatch, _songTitleString + _curSongData.Name, new Vector2(20.0f, SpaceGame.SCREEN_HEIGHT - 40.0f), DrawStringParams.Create(Color.Cyan * _songCreditsAlpha, ContentHandler.SpriteFontSmall, false, ""));
                Graphics.DrawString(spriteBatch, _byString + _curSongData.Author, new Vector2(20.0f, SpaceGame.SCREEN_HEIGHT - 25.0f), DrawStringParams.Create(Color.Cyan * _songCreditsAlpha, ContentHandler.SpriteFontSmall, false, ""));

                spriteBatch.End();
            }
        }

        #region Cue Playback
        /// <summary>
        /// Stops only a non-null cue that is currently playing, immediately by default.
        /// </summary>
        public static void StopCue(Cue cue, AudioStopOptions audioStopOptions = AudioStopOptions.Immediate)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }

            if (cue != null)
            {
                if (cue.IsPlaying)
                {
                    cue.Stop(audioStopOptions);
                }
            }
        }

        /// <summary>
        /// Pauses only a non-null cue that is playing; UpdatePersistentCue resumes such a cue on
        /// its next refresh.
        /// </summary>
        public static void PauseCue(Cue cue, AudioStopOptions audioStopOptions = AudioStopOptions.Immediate)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }

            if (cue != null)
            {
                if (cue.IsPlaying)
                {
                    cue.Pause();
                }
            }
        }
        #endregion

        #region Volume
        /// <summary>
        /// Looks up an engine category by name and sets its volume.
        /// </summary>
        public static void SetCategoryVolume(string categoryName, float volume)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }

            AudioCategory category = _soundFXEngine.GetCategory(categoryName);
            category.SetVolume(volume);
        }

        /// <summary>
        /// The volume argument is multiplied directly by the song's modifier and the global factor,
        /// without the division by 11 that Update applies to the music setting. Nothing happens
        /// until a song has been chosen.
        /// </summary>
        public static void SetMusicVolume(float volume)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }

            if (_curSongData != null)
            {
                MediaPlayer.Volume = volume * (_curSongData.VolumeModifier) * GlobalMusicMultiplayer;
            }
        }
        #endregion

		#region Song Playback
        /// <summary>
        /// Runs on a thread pool thread with the song path as its state. It sets _loadingSong and
        /// asks ContentHandler for the song until a non-null result arrives. It then raises
        /// _newSongLoaded and clears _loadingSong, so Update on the main thread plays the song.
        /// </summary>
        static void ThreadedStartSong(Object stateInfo)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }

            if (SpaceGame.MUSIC_PROBLEM_DETECTED)
            {
                return;
            }

			_loadingSong = true;
            if (_curSong != null)
            {
                _curSong = null;
            }

            string songName = (stateInfo as string);
            _curSong = ContentHandler.GetSong(songName);

            while (_curSong == null)
            {
                Console.WriteLine("Songdo");
                _curSong = ContentHandler.GetSong(songName);
            }
            _newSongLoaded = true;
			_loadingSong = false;
        }

        /// <summary>
        /// Footstep sound, throttled per entity: a positive _timeSinceLastStep drops the call.
        /// Otherwise the timer is set to 300, so further calls are ignored until it is no longer
        /// positive.
        /// </summary>
        public static void PlayStep(LivingEntity entity, Tile tile)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }
            if (entity._timeSinceLastStep > 0)
            {
                return;
            }
            else
            {
                entity._timeSinceLastStep = 300.0f;
            }

            // When the tile underfoot is air, the last solid tile ID stands in, so a step in
            // mid-air reuses the previous surface. A grass covering wins first, tile IDs 2 and 13
            // give the sand sound, and every other ID gives the floor sound.
            int tileType = entity.LastTileTypeID;
            if (!tile.IsAir())
            {
                tileType = tile.TileID;
            }

            if (!tile.IsAir() && tile.CoveringType == CoveringType.GRASS)
            {
                PlayPositionalSoundFX("FootstepGrass", entity.CurGlobalCenter, 0.0f);
            }
            else if (tileType == 2 || tileType == 13)
            {
                PlayPositionalSoundFX("FootstepSand", entity.CurGlobalCenter, 0.0f);
            }
            else
            {
                PlayPositionalSoundFX("FootstepFloor", entity.CurGlobalCenter, 0.0f);
            }

            // Remembered for the air fallback on the next step.
            entity.LastTileTypeID = tileType;
        }

        /// <summary>
        /// Stops the current music, records the song as current and queues its load; Update starts
        /// it once the loader thread has finished.
        /// </summary>
        public static void PlaySong(SongData songData)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }

            if (SpaceGame.MUSIC_PROBLEM_DETECTED)
            {
                return;
            }

            StopMediaPlayer();
            _curSongData = songData;
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadedStartSong), _curSongData.Path);
            Console.WriteLine("PlaySong(" + _curSongData.Path + ")");
        }

        /// <summary>
        /// Stops MediaPlayer only when its queue has an active song.
        /// </summary>
        private static void StopMediaPlayer()
        {
            if (MediaPlayer.Queue.ActiveSong != null)
            {
                MediaPlayer.Stop();
            }
        }

        /// <summary>
        /// Stops playback and drops the loaded song; with the player stopped, Update picks new
        /// music on a later frame once its start conditions hold.
        /// </summary>
        public static void StopSong()
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }

            StopMediaPlayer();
            _curSong = null;
        }

        /// <summary>
        /// Chooses music by where the player is and the map's time of day, then queues its load the
        /// same way PlaySong does.
        /// </summary>
        private static void PlayRandomSong(Map map)
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }

            if (SpaceGame.MUSIC_PROBLEM_DETECTED)
            {
                return;
            }

            if (map == null)
            {
                return;
            }

            PlayerEntity thePlayer = SpaceGame._playerEntity;
            List<SongData> songDatasMatchingCriteria = new List<SongData>();

            // Example: with _groundLevelTileY at 100, the player counts as underground once Y / 32
            // exceeds 115, so Y = 3700 (115.6) is underground and Y = 3680 (115.0) is surface.
            string areaString = "surface";
            if (thePlayer.Y / 32.0f > map._groundLevelTileY+15)
            {
                areaString = "underground";
            }

            List<SongData> locationSongs = new List<SongData>();
            List<SongData> songsForTime = new List<SongData>();

            // Songs with Time "never" or Location "nowhere" are never candidates. Location must
            // equal the area string or be "any" in any casing. Time "any" always fits, "dawn" and
            // "day" fit when IsDay, and "dusk" and "night" fit when IsNight.
            foreach (SongData songData in _songDatas)
            {
                if (songData.Time != "never" && songData.Location != "nowhere")
                {
                    if (songData.Location == areaString || songData.Location.ToUpper() == "ANY")
                    {
                        locationSongs.Add(songData);
                    }

                    if (songData.Time == "any")
                    {
                        songsForTime.Add(songData);
                    }
                    else if (songData.Time == "dawn" || songData.Time == "day")
                    {
                        if (map.IsDay())
                        {
                            songsForTime.Add(songData);
                        }
                    }
                    else if (songData.Time == "dusk" || songData.Time == "night")
                    {
                        if (map.IsNight())
                        {
                            songsForTime.Add(songData);
                        }
                    }
                }
            }

            // With two or fewer location matches, time of day is ignored; with more, only songs
            // that also fit the time are kept. Example: 5 surface songs, 2 of them night songs,
            // leave those 2 at night.
            if (locationSongs.Count <= 2)
            {
                songDatasMatchingCriteria.AddRange(locationSongs);
            }
            else
            {
                songDatasMatchingCriteria.AddRange(locationSongs.Where(songData => (songsForTime.Contains(songData))));
            }

            int possibleAmount = songDatasMatchingCriteria.Count;
            if (possibleAmount > 0)
            {
                int index = MathUtils.random.Next(possibleAmount);
                SongData songData = songDatasMatchingCriteria[index];

                StopMediaPlayer();

                _curSongData = songData;
                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadedStartSong), _curSongData.Path);
            }
            else
            {
                // If no candidate remains, any registered song is picked, without the
                // never/nowhere filter.
                _curSongData = _songDatas[MathUtils.random.Next(0, _songDatas.Count)];
                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadedStartSong), _curSongData.Path);
            }
        }

        /// <summary>
        /// Null until a song has been chosen.
        /// </summary>
        public static SongData GetCurSongData()
        {
            return _curSongData;
        }

        /// <summary>
        /// Ends any boombox playback, then picks uniformly among the registered songs, redrawing
        /// until Time is not "never" and Location is not "nowhere"; place and time of day are
        /// ignored.
        /// </summary>
        public static void PlayGenuinelyRandomSong()
        {
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }

            if (SpaceGame.MUSIC_PROBLEM_DETECTED)
            {
                return;
            }

            _curActiveBoombox = null;
            if (_curActiveBoomboxCue != null)
            {
                if (_curActiveBoomboxCue.IsPlaying)
                {
                    _curActiveBoomboxCue.Stop(AudioStopOptions.Immediate);
                }
            }
            _curActiveBoombox = null;
            _boomboxAudioEmitter = null;
            _boomboxAudioListener = null;
            _curActiveBoomboxCue = null;

            StopMediaPlayer();
            _curSongData = _songDatas[MathUtils.random.Next(0, _songDatas.Count)];
            
            while (_curSongData.Time == "never" || _curSongData.Location == "nowhere")
            {
                _curSongData = _songDatas[MathUtils.random.Next(0, _songDatas.Count)];
            }
            Console.WriteLine("GenRan: " + _curSongData.Path);

            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadedStartSong), _curSongData.Path);
        }
        #endregion

        #region Choosing Song Helpers
        /// <summary>
        /// Registers a song. Its upper-cased Time also files it into the day, dawn, night or dusk
        /// list; any other Time goes only into the master list. The name lookup keeps the first
        /// song registered under a given name. The whole call is ignored when audio is disabled.
        /// </summary>
        public static void AddSongData(SongData songData)
        {
            
            if (!SpaceGame.AUDIO_ENABLED)
            {
                return;
            }
            switch (songData.Time.ToUpper())
            {
                case "DAY":
                    _daySongs.Add(songData);
                    break;
                case "DAWN":
                    _dawnSongs.Add(songData);
                    break;
                case "NIGHT":
                    _nightSongs.Add(songData);
                    break;
                case "DUSK":
                    _duskSongs.Add(songData);
                    break;
                default:
                    break;
            }
            _songDatas.Add(songData);

            if (!_songDataByNameDict.ContainsKey(songData.Name))
                _songDataByNameDict.Add(songData.Name, songData);
        }
        #endregion
        #region Audio Editor Stuffs
        /// <summary>
        /// Extra distance, from 0 to 300, added while the boombox is out of the player's sight.
        /// </summary>
        private static float _overrideDistance = 0.0f;
        /// <summary>
        /// Milliseconds since PlaySongOnBoombox, used for the 60-second replay window.
        /// </summary>
        private static double _boomboxTimeMS = 0.0;

        #endregion
        private static string _songTitleString = "Song Title: ";
        private static string _byString = "By ";
        #region Audio Editor Stuffs
        private static DateTime _songStartTime;
        public static Dictionary<string, SongData> _songDataByNameDict = new Dictionary<string, SongData>();
        #endregion
    }
}
