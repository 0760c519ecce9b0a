/*
 * Connects the game to Steam for achievements, stats, cloud files, rich presence and Steam
 * Controller input, with all state held in static fields. Init starts the Steam API and asks for
 * the user's stats; when they arrive, the achievement and stat tables are filled and networking
 * starts. Update runs every frame to pump Steam callbacks, run a timed gameplay check, update
 * networking and keep rich presence in step with the game state. GetActionSetHandles must run
 * before controller polling does anything, because the action handle tables start empty. After
 * that, UpdateController polls the pad each frame and turns analog movement into the same press
 * and release actions the keyboard bindings use.
 */
using FontStashSharp.RichText;
using Microsoft.Xna.Framework;
using SignsOfLife.Crafting;
using SignsOfLife.Entities;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.IO;
using SignsOfLife.Network;
using SignsOfLife.States;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Timers;

namespace SignsOfLife.Steam
{
    /// <summary>
    /// Every member is static, so the class works as one shared instance for the whole process.
    /// </summary>
    class SteamHandler
    {
        /// <summary>
        /// Holds the result of SteamAPI.Init. Most public entry points return early while it is
        /// false, so the game can run without Steam.
        /// </summary>
        public static bool Initialized = false;
        /// <summary>
        /// Set to true by UploadStats and set back to false when the store-complete callback
        /// arrives, so it is true while a stats upload is in flight.
        /// </summary>
        public static bool Working = false;

        /// <summary>
        /// Compared with the game id on incoming stats callbacks, so stats meant for another app id
        /// are ignored.
        /// </summary>
        private static CGameID m_GameID;

        /// <summary>
        /// Keyed by the Steam achievement API name. It is filled with Add in
        /// InitializeAchievements, so it must be filled only once. Until then every lookup misses
        /// and GetAchievementAchieved returns false.
        /// </summary>
        private static Dictionary<string, Achievement> _achievementDict = new Dictionary<string, Achievement>();
        /// <summary>
        /// Keyed by stat API name and filled once in InitializeStats after stats arrive.
        /// IncrementStat ignores any id that is not in it.
        /// </summary>
        private static Dictionary<string, SteamStat> _statDict = new Dictionary<string, SteamStat>();

        /// <summary>
        /// Written by OnGlobalStatsReceived from Steam's global total, cut down to an int.
        /// </summary>
        public static int GlobalSheepKilled = 0;

        /// <summary>
        /// Collects frame milliseconds in Update while gameplay is active. When it reaches
        /// _maxCheckTime, the gameplay check runs and the counter goes back to 0. Any overshoot is
        /// dropped, so at 16 ms per frame the check runs after 188 frames (3008 ms).
        /// </summary>
        private static int _curCheckTime = 0;
        private static int _maxCheckTime = 3000;

        private static int attempt = 0;


        /// <summary>
        /// Steamworks.NET callbacks stay registered only while their objects are reachable, so they
        /// are kept in static fields instead of locals.
        /// </summary>
        private static Callback<UserStatsReceived_t> _userStatsReceivedCallback;
        private static Callback<UserStatsStored_t> _userStatsStoredCallback;
        private static Callback<GlobalStatsReceived_t> _globalStatsReceivedCallback;
        /// <summary>
        /// Created once in Init and bound to each share request through Set in CloudUploadFile.
        /// </summary>
        private static CallResult<RemoteStorageFileShareResult_t> _remoteStorageFileShareResult;
        private static Callback<RemoteStoragePublishFileResult_t> _storagePublishFileResultReceivedCallback;

        private static ControllerDigitalActionHandle_t _inventoryHandle;

        /// <summary>
        /// Needs SteamAPI.Init to succeed before any other Steam call. On failure it returns with
        /// Initialized false and registers nothing. The stats callbacks are created before
        /// RequestCurrentStats, so the reply, delivered later through RunCallbacks in Update, has a
        /// handler waiting.
        /// </summary>
        public static void Init()
        {
            Initialized = SteamAPI.Init();
            if(Initialized)
            {
                m_GameID = new CGameID(SteamUtils.GetAppID());
            }
            else
            {
                return;
            }

            _userStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            _userStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);

            // Asynchronous: the answer comes back as a UserStatsReceived_t callback during a later
            // Update, not inside this call.
            SteamUserStats.RequestCurrentStats();

            _remoteStorageFileShareResult = CallResult<RemoteStorageFileShareResult_t>.Create(OnRemoteStorageFileShareResult);

            // Workshop setup runs only after Steam has started, and it is followed at once by the
            // subscribed-items query.
            SteamWorkshopHandler.Initialize();
            SteamWorkshopHandler.singleton.GetSubscribedItems();
        }

        /// <summary>
        /// Fills the achievement and stat tables and starts networking, but only for this app's
        /// stats with an OK result. On any other result nothing is filled, networking does not
        /// start, and this class does not request stats again.
        /// </summary>
        private static void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {
            Logger.WriteLine("User Stats Received");
            if ((ulong)m_GameID == pCallback.m_nGameID && EResult.k_EResultOK == pCallback.m_eResult)
            {
                InitializeAchievements();
                InitializeStats();
                InitializeNetworking();
            }
        }

        /// <summary>
        /// Clears the achievement on Steam and in the local table. It does not call StoreStats, so
        /// the clear reaches Steam's servers only with a later store, such as UploadStats or
        /// SetAchievementAchieved.
        /// </summary>
        public static void RemoveAchievement(string achievementName)
        {
            if (!Initialized)
                return;
            SteamUserStats.ClearAchievement(achievementName);
            if(_achievementDict.ContainsKey(achievementName))
            {
                _achievementDict[achievementName].Achieved = false;
            }
        }

        /// <summary>
        /// Clears Working whatever result the callback reports, so Working means "a store is
        /// outstanding", not "the last store succeeded".
        /// </summary>
        private static void OnUserStatsStored(UserStatsStored_t pCallback)
        {
            Logger.WriteLine("User Stats Stored");
            Working = false;
            Logger.Echo("Uploaded stats.");
        }

        /// <summary>
        /// Reads Steam's global total for the sheep stat. The double is cast to int, which cuts
        /// toward zero.
        /// </summary>
        private static void OnGlobalStatsReceived(GlobalStatsReceived_t pCallback)
        {
            Logger.WriteLine("Global Stats Received");

            Logger.Echo("Global Stats Received");
            
            double val = 0;

            SteamUserStats.GetGlobalStat("SHEEP_KILLED", out val);

            GlobalSheepKilled = (int)val;
        }

        /// <summary>
        /// Writes the file to Steam Cloud at once and returns only whether that write succeeded.
        /// The share that follows is asynchronous, and its outcome goes to
        /// OnRemoteStorageFileShareResult. Needs Init to have run, since the call-result object is
        /// created there, and a non-null fileData, since its Length is read.
        /// </summary>
        public static bool CloudUploadFile(string fileName, byte[] fileData)
        {
            bool write = SteamRemoteStorage.FileWrite(fileName, fileData, fileData.Length);


            SteamAPICall_t steamAPICall = SteamRemoteStorage.FileShare(fileName);
            _remoteStorageFileShareResult.Set(steamAPICall, OnRemoteStorageFileShareResult);

            return write;
        }

        /// <summary>
        /// Logs the share result and then sends a Workshop publish request. Each call replaces the
        /// stored publish-result callback with a new one that logs the published id.
        /// </summary>
        public static void OnRemoteStorageFileShareResult(RemoteStorageFileShareResult_t pCallback, bool bIOFailure)
        {

            Logger.WriteLine("[" + 1307 + " - RemoteStorageFileShareResult] - " + pCallback.m_eResult + " -- " + pCallback.m_hFile);

            var publishedFileID = pCallback.m_hFile;

            var asset = pCallback.m_eResult;

            var appId = new AppId_t(0u); // placeholder: Steam app id

            var tags = new List<string>();
            tags.Add("tests");

            SteamRemoteStorage.PublishWorkshopFile("test.schematic", null, appId, "Test", "A great test", ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPrivate, tags, EWorkshopFileType.k_EWorkshopFileTypeFirst);

            _storagePublishFileResultReceivedCallback = Callback<RemoteStoragePublishFileResult_t>.Create(OnStoragePublishFileResultReceived);
        }

        /// <summary>
        /// Logs the id that Steam assigned to the published Workshop file.
        /// </summary>
        private static void OnStoragePublishFileResultReceived(RemoteStoragePublishFileResult_t pCallback)
        {
            Logger.WriteLine("PublishID: " + pCallback.m_nPublishedFileId);
        }

        /// <summary>
        /// Sizes the buffer from GetFileSize and then reads into it. The array length always equals
        /// the reported size, whatever FileRead returns. A reported size of 0 gives an empty array.
        /// </summary>
        public static byte[] CloudRetrieveFile(string fileName)
        {
            byte[] file;


            file = new byte[SteamRemoteStorage.GetFileSize(fileName)];
            SteamRemoteStorage.FileRead(fileName, file, file.Length);


            return file;
        }


        /// <summary>
        /// Each entry reads its unlocked state from Steam's cached user stats straight into
        /// Achieved through out. Only ids added here are tracked locally. SetAchievementAchieved
        /// still sends other ids to Steam, but GetAchievementAchieved reports false for them.
        /// </summary>
        private static void InitializeAchievements()
        {
            Achievement cheev_potion = new Achievement("CHEEV_DRINK_EXP_POTION");
            SteamUserStats.GetAchievement(cheev_potion.ID, out cheev_potion.Achieved);
            _achievementDict.Add(cheev_potion.ID, cheev_potion);

            Achievement pissjug = new Achievement("CHEEV_PISSJUG");
            SteamUserStats.GetAchievement(pissjug.ID, out pissjug.Achieved);
            _achievementDict.Add(pissjug.ID, pissjug);


            Achievement buff_testing_bros = new Achievement("CHEEV_BUFF_WRECKINGTON");
            SteamUserStats.GetAchievement(buff_testing_bros.ID, out buff_testing_bros.Achieved);
            _achievementDict.Add(buff_testing_bros.ID, buff_testing_bros);

            Achievement messy_ass = new Achievement("CHEEV_ASS_WAY");
            SteamUserStats.GetAchievement(messy_ass.ID, out messy_ass.Achieved);
            _achievementDict.Add(messy_ass.ID, messy_ass);

            Achievement haha_holotape = new Achievement("CHEEV_HOLOTAPE");
            SteamUserStats.GetAchievement(haha_holotape.ID, out haha_holotape.Achieved);
            _achievementDict.Add(haha_holotape.ID, haha_holotape);

            Achievement christmas_me = new Achievement("CHEEV_ME_TIME");
            SteamUserStats.GetAchievement(christmas_me.ID, out christmas_me.Achieved);
            _achievementDict.Add(christmas_me.ID, christmas_me);


            Achievement mark_of_the_pass = new Achievement("CHEEV_PASS_MAN");
            SteamUserStats.GetAchievement(mark_of_the_pass.ID, out mark_of_the_pass.Achieved);
            _achievementDict.Add(mark_of_the_pass.ID, mark_of_the_pass);

            Achievement messed_myself = new Achievement("CHEEV_MESSED_MYSELF");
            SteamUserStats.GetAchievement(messed_myself.ID, out messed_myself.Achieved);
            _achievementDict.Add(messed_myself.ID, messed_myself);

            Achievement i_cant_catch_you_i_s_stuck = new Achievement("CHEEV_FOUL_FOWL");
            SteamUserStats.GetAchievement(i_cant_catch_you_i_s_stuck.ID, out i_cant_catch_you_i_s_stuck.Achieved);
            _achievementDict.Add(i_cant_catch_you_i_s_stuck.ID, i_cant_catch_you_i_s_stuck);

            Achievement that_is_one_small_step_for_a_man = new Achievement("CHEEV_ONE_SMALL_STEP");
            SteamUserStats.GetAchievement(that_is_one_small_step_for_a_man.ID, out that_is_one_small_step_for_a_man.Achieved);
            _achievementDict.Add(that_is_one_small_step_for_a_man.ID, that_is_one_small_step_for_a_man);

            Achievement irony = new Achievement("CHEEV_IRONY");
            SteamUserStats.GetAchievement(irony.ID, out irony.Achieved);
            _achievementDict.Add(irony.ID, irony);


            Achievement novice_gemologist = new Achievement("CHEEV_NOVICE_GEMOLOGIST");
            SteamUserStats.GetAchievement(novice_gemologist.ID, out novice_gemologist.Achieved);
            _achievementDict.Add(novice_gemologist.ID, novice_gemologist);

            Achievement journeyman_gemologist = new Achievement("CHEEV_JOURNEYMAN_GEMOLOGIST");
            SteamUserStats.GetAchievement(journeyman_gemologist.ID, out journeyman_gemologist.Achieved);
            _achievementDict.Add(journeyman_gemologist.ID, journeyman_gemologist);

            Achievement adept_gemologist = new Achievement("CHEEV_ADEPT_GEMOLOGIST");
            SteamUserStats.GetAchievement(adept_gemologist.ID, out adept_gemologist.Achieved);
            _achievementDict.Add(adept_gemologist.ID, adept_gemologist);

            Achievement master_gemologist = new Achievement("CHEEV_MASTER_GEMOLOGIST");
            SteamUserStats.GetAchievement(master_gemologist.ID, out master_gemologist.Achieved);
            _achievementDict.Add(master_gemologist.ID, master_gemologist);
        }

        /// <summary>
        /// Loads the stored count from Steam into Count, so later IncrementStat calls continue from
        /// the saved value instead of from zero.
        /// </summary>
        private static void InitializeStats()
        {
            SteamStat sheep_killed = new SteamStat("SHEEP_KILLED", "CHEEV_SHEEPICIDE", 10, 5);
            SteamUserStats.GetStat(sheep_killed.ID, out sheep_killed.Count);
            _statDict.Add(sheep_killed.ID, sheep_killed);
        }

        /// <summary>
        /// Runs only after stats load successfully. NetworkUtils is set up before the server and
        /// client start.
        /// </summary>
        private static void InitializeNetworking()
        {
            NetworkUtils.Initialize();
            SteamNetworkServer.Start();
            SteamNetworkClient.Start();
        }

        /// <summary>
        /// Must run every frame. RunCallbacks is what delivers every Steam callback and call result
        /// registered in this class, so skipping it stalls stats loading, the Working flag and
        /// cloud sharing.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            if (!Initialized)
                return;

            SteamAPI.RunCallbacks();

            // All three checks guard the player and animation player dereferences below, so the
            // timer only advances during gameplay with a spawned player.
            if (SpaceGame.GetState() is GameState && SpaceGame._playerEntity != null && SpaceGame._playerEntity._animationPlayer != null)
            {
                _curCheckTime += gameTime.ElapsedGameTime.Milliseconds;
                if (_curCheckTime >= _maxCheckTime)
                {
                    _curCheckTime = 0;

                    // Every 3000 ms on the toilet animation with some fullness, the status effect
                    // is applied again. The achievement is granted only if the player flag does
                    // not block it, it is not already unlocked, and pants or legs are equipped.
                    if (SpaceGame._playerEntity._animationPlayer.CurrentAnimation == "sitToilet" && SpaceGame._playerEntity.FullnessPercent > 0)
                    {
                        SpaceGame._playerEntity.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.STINKY, SpaceGame._playerEntity, 8000, 5, false));

                        if (!SpaceGame._playerEntity.GetFlagValue("POOCHEEVBLOCKED"))
                        {
                            if (!GetAchievementAchieved("CHEEV_MESSED_MYSELF"))
                            {
                                if (SpaceGame._playerEntity.Equipment.Pants != null || SpaceGame._playerEntity.Equipment.Legs != null)
                                {
                                    SteamHandler.SetAchievementAchieved("CHEEV_MESSED_MYSELF");
                                }
                            }
                        }
                    }
                }
            }

            SteamNetworkServer.Update(gameTime);
            SteamNetworkClient.Update(gameTime);

            // IsRichPresenceSet makes the presence keys get sent once on entering gameplay and
            // cleared once on leaving it or when multiplayer is off, instead of every frame. For
            // example, going from a menu into GameState with AllowMultiplayer 1 sets both keys,
            // and going back to the menu clears them.
            if (Settings.AllowMultiplayer == 1)
            {
                if(SpaceGame.GetState() is GameState)
                {
                    if (!NetworkUtils.IsRichPresenceSet)
                    {
                        NetworkUtils.IsRichPresenceSet = true;
                        SteamFriends.SetRichPresence("Version", "Signs of Life," + SpaceGame.VERSION_STRING);
                        SteamFriends.SetRichPresence("Connect", "Connect");
                    }
                }
                else
                {
                    if(NetworkUtils.IsRichPresenceSet)
                    {
                        NetworkUtils.IsRichPresenceSet = false;
                        SteamFriends.ClearRichPresence();
                    }
                }
            }
            else
            {
                if (NetworkUtils.IsRichPresenceSet)
                {
                    NetworkUtils.IsRichPresenceSet = false;
                    SteamFriends.ClearRichPresence();
                }
            }
        }

        /// <summary>
        /// Throws if the controller subsystem fails to start, so the caller has to handle that
        /// exception.
        /// </summary>
        private static void InitializeSteamController()
        {
            if (!SteamController.Init())
            {
                SignsOfLife.Logger.WriteLine("SteamController()->Init failed.\n");
                throw new Exception("SteamController()->Init failed.\n");
            }
        }

        /// <summary>
        /// Refreshed from the first connected-controller slot every UpdateController. Every action
        /// query, haptic pulse and binding-panel call uses it.
        /// </summary>
        static ControllerHandle_t _curController = new ControllerHandle_t();

        /// <summary>
        /// Holds the data from the most recent poll of each action handle. HandleAnalogAction
        /// compares new readings with it to find edges.
        /// </summary>
        static Dictionary<ControllerDigitalActionHandle_t, ControllerDigitalActionData_t> _digitalActionHandleLastDataDict = new Dictionary<ControllerDigitalActionHandle_t, ControllerDigitalActionData_t>();
        /// <summary>
        /// Empty until GetActionSetHandles runs. While empty, the Handle and Get methods return
        /// early or give back the blank data.
        /// </summary>
        static Dictionary<BindableAction, ControllerDigitalActionHandle_t> _digitalActionHandleByBindableActionDict = new Dictionary<BindableAction, ControllerDigitalActionHandle_t>();
        static Dictionary<ControllerAnalogActionHandle_t, ControllerAnalogActionData_t> _analogActionHandleLastDataDict = new Dictionary<ControllerAnalogActionHandle_t, ControllerAnalogActionData_t>();
        static Dictionary<BindableAction, ControllerAnalogActionHandle_t> _analogActionHandleByBindableActionDict = new Dictionary<BindableAction, ControllerAnalogActionHandle_t>();

        /// <summary>
        /// Default-constructed, so all fields are zero or false. It is returned for actions that
        /// have no handle, and it serves as the "previous" reading on an analog action's first
        /// poll.
        /// </summary>
        static ControllerDigitalActionData_t _blankControllerDigitalActionData = new ControllerDigitalActionData_t();
        static ControllerAnalogActionData_t _blankControllerAnalogActionData = new ControllerAnalogActionData_t();

        /// <summary>
        /// Reset to zero on each aim change before it is used, so the aim angle is measured from
        /// the origin.
        /// </summary>
        public static Vector2 _aimOrigin = Vector2.Zero;

        /// <summary>
        /// RunFrame comes first so the following reads reflect this frame's pad state. Slot 0 of
        /// the buffer is taken as the current controller even when none are connected. In that case
        /// it holds a default handle, and the action polling below is skipped.
        /// </summary>
        public static void UpdateController(GameTime gameTime)
        {
            SteamController.RunFrame();

            // Fixed buffer for connected controller handles. Only its first entry is used.
            ControllerHandle_t[] controllers = new ControllerHandle_t[14];
            int numControllers = SteamController.GetConnectedControllers(controllers);
            _curController = controllers[0];

            // Counts down from the 1000 set on each aim change and can go slightly below zero. For
            // example, 1000 minus 63 frames of 16 ms leaves -8, after which it stops changing.
            if(GameInput.MovedAimRecently>0)
            {
                GameInput.MovedAimRecently -= gameTime.ElapsedGameTime.Milliseconds;
            }

            if (numControllers > 0)
            {
                // ActivateControllerActionSet only records the wanted set. This comparison applies
                // it, and re-applies it whenever the controller reports a different active set.
                if(SteamController.GetCurrentActionSet(_curController)!=GetActionSetHandle(_actionSet))
                {
                    SteamController.ActivateActionSet(_curController, GetActionSetHandle(_actionSet));
                }

                HandleDigitalAction(gameTime, BindableAction.TOGGLE_INVENTORY);
                HandleDigitalAction(gameTime, BindableAction.SCROLL_UP);
                HandleDigitalAction(gameTime, BindableAction.SCROLL_DOWN);
                HandleDigitalAction(gameTime, BindableAction.SCROLL_LEFT);
                HandleDigitalAction(gameTime, BindableAction.SCROLL_RIGHT);
                HandleDigitalAction(gameTime, BindableAction.JUMP);
                HandleDigitalAction(gameTime, BindableAction.RELOAD);
                HandleDigitalAction(gameTime, BindableAction.HOLSTER);
                HandleDigitalAction(gameTime, BindableAction.KICK);
                HandleDigitalAction(gameTime, BindableAction.CROUCH);
                HandleDigitalAction(gameTime, BindableAction.QUICK_SLOT_1);
                HandleDigitalAction(gameTime, BindableAction.QUICK_SLOT_2);
                HandleDigitalAction(gameTime, BindableAction.DODGE);
                HandleDigitalAction(gameTime, BindableAction.WRIST_GRAB_LASER);
                HandleDigitalAction(gameTime, BindableAction.WRIST_LIGHT);
                HandleDigitalAction(gameTime, BindableAction.ESCAPE);
                HandleDigitalAction(gameTime, BindableAction.PRIMARY);
                HandleDigitalAction(gameTime, BindableAction.SECONDARY);
                HandleDigitalAction(gameTime, BindableAction.USING_CURSOR);

                // Analog actions are handled after digital ones. MOVE can trigger RIGHT, LEFT and
                // RUN actions through PerformAction during this step.
                HandleAnalogAction(gameTime, BindableAction.AIM);
                HandleAnalogAction(gameTime, BindableAction.MOVE);
                HandleAnalogAction(gameTime, BindableAction.CURSOR);
            }
        }

        /// <summary>
        /// Only refreshes the stored reading for the action. Live button state is read through
        /// GetDigitalActionDataByBindableAction.
        /// </summary>
        private static void HandleDigitalAction(GameTime gameTime, BindableAction bindableAction)
        {
            if (!_digitalActionHandleByBindableActionDict.ContainsKey(bindableAction))
                return;

            ControllerDigitalActionHandle_t handle = _digitalActionHandleByBindableActionDict[bindableAction];
            ControllerDigitalActionData_t dat = SteamController.GetDigitalActionData(_curController, handle);

            if (_digitalActionHandleLastDataDict.ContainsKey(handle))
            {
                ControllerDigitalActionData_t lastDat = _digitalActionHandleLastDataDict[handle];

                _digitalActionHandleLastDataDict[handle] = dat;
            }
            else
            {
                _digitalActionHandleLastDataDict.Add(handle, dat);
            }
        }

        /// <summary>
        /// Queries Steam for the current reading. An action with no registered handle returns the
        /// zeroed blank data.
        /// </summary>
        public static ControllerAnalogActionData_t GetAnalogActionDataByBindableAction(BindableAction bindableAction)
        {
            if(_analogActionHandleByBindableActionDict.ContainsKey(bindableAction))
            {
                ControllerAnalogActionHandle_t handle = _analogActionHandleByBindableActionDict[bindableAction];
                return SteamController.GetAnalogActionData(_curController, handle);
            }
            return _blankControllerAnalogActionData;
        }

        /// <summary>
        /// Like the analog version: a live query, or blank data for an action with no registered
        /// handle.
        /// </summary>
        public static ControllerDigitalActionData_t GetDigitalActionDataByBindableAction(BindableAction bindableAction)
        {
            if (_digitalActionHandleByBindableActionDict.ContainsKey(bindableAction))
            {
                ControllerDigitalActionHandle_t handle = _digitalActionHandleByBindableActionDict[bindableAction];
                return SteamController.GetDigitalActionData(_curController, handle);
            }
            return _blankControllerDigitalActionData;
        }

        /// <summary>
        /// Returns the value HandleAnalogAction stored. After this frame's UpdateController, that
        /// is this frame's reading, not the previous frame's. Blank data is returned if the action
        /// has no handle or has not been polled yet.
        /// </summary>
        public static ControllerAnalogActionData_t GetLastAnalogActionDataByBindableAction(BindableAction bindableAction)
        {
            if (_analogActionHandleByBindableActionDict.ContainsKey(bindableAction))
            {
                ControllerAnalogActionHandle_t handle = _analogActionHandleByBindableActionDict[bindableAction];
                if(_analogActionHandleLastDataDict.ContainsKey(handle))
                    return _analogActionHandleLastDataDict[handle];
            }
            return _blankControllerAnalogActionData;
        }

        /// <summary>
        /// Stores the new reading and keeps the old one in lastData, so each branch can act on
        /// changes. On the very first poll, lastData is the zeroed blank, so any non-zero stick
        /// counts as a change.
        /// </summary>
        private static void HandleAnalogAction(GameTime gameTime, BindableAction bindableAction)
        {
            if (!_analogActionHandleByBindableActionDict.ContainsKey(bindableAction))
                return;

            ControllerAnalogActionHandle_t handle = _analogActionHandleByBindableActionDict[bindableAction];
            ControllerAnalogActionData_t dat = SteamController.GetAnalogActionData(_curController, handle);
            ControllerAnalogActionData_t lastData = _blankControllerAnalogActionData;

            if (_analogActionHandleLastDataDict.ContainsKey(handle))
            {
                lastData = _analogActionHandleLastDataDict[handle];
                _analogActionHandleLastDataDict[handle] = dat;
            }
            else
            {
                _analogActionHandleLastDataDict.Add(handle, dat);
            }

            switch (bindableAction)
            {
                case BindableAction.AIM:
                    // Any change in the stick marks gamepad control and restarts the 1000 ms
                    // "moved aim recently" window. A stick held still sends no new rotation.
                    if (GeomUtils.distance(dat.x, dat.y, lastData.x, lastData.y) > 0)
                    {
                        GameInput.MovedAimRecently = 1000;
                        GameInput.ControlState = ControlState.GAMEPAD;

                        if (lastData.x == 0 && lastData.y == 0)
                        {
                            _aimOrigin = new Vector2(dat.x, dat.y);
                        }
                        _aimOrigin = Vector2.Zero;
                        
                        if(dat.x!=0 || dat.y!=0)
                        {
                            float updateStep = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f);
                            float distanceToTarget = GeomUtils.distance(_aimOrigin.X, _aimOrigin.Y, 0, 0);
                            Vector2 directionToTarget = GeomUtils.angleRadToVector(GeomUtils.getAimAngleRad(_aimOrigin.X, _aimOrigin.Y, 0, 0));
                            if (distanceToTarget <= updateStep)
                            {
                                _aimOrigin = Vector2.Zero;
                            }
                            else
                            {
                                _aimOrigin = _aimOrigin + (directionToTarget * updateStep);
                            }
                        }

                        if(dat.x!=0 || dat.y!=0)
                        {
                            // Stick y is negated before the angle is taken, and the angle is
                            // shifted back a quarter turn. A half turn is added when the player
                            // faces left, so the same stick direction gives the right on-screen
                            // rotation for either facing. Body and head get the same target angle.
                            float angle = GeomUtils.getAimAngleRad(_aimOrigin.X, _aimOrigin.Y, dat.x, -dat.y) - (float)(Math.PI / 2);
                            if (SpaceGame._playerEntity.FacingLeft)
                            {
                                angle += (float)Math.PI;
                            }
                            SpaceGame._playerEntity.DestPointRotation = angle;
                            SpaceGame._playerEntity.DestHeadRotation = angle;
                        }
                    }
                    break;
                // Turns the stick's x axis into key-like edges, and y is ignored. From x 0 to 0.7,
                // RIGHT is pressed and RUN is pressed (crossing 0.5). From 0.7 to 0.3, RUN is
                // released. From 0.3 to -0.2, RIGHT is released and LEFT is pressed. Exactly 0.5
                // counts as neither above nor below, so a move from or to 0.5 fires no RUN edge.
                case BindableAction.MOVE:
                    if (GeomUtils.distance(dat.x, dat.y, lastData.x, lastData.y) > 0)
                    {
                        GameInput.ControlState = ControlState.GAMEPAD;
                    }

                    if (lastData.x <= 0 && dat.x > 0)
                    {
                        PerformAction(gameTime, BindableAction.RIGHT, ActionState.PRESSED);
                    }
                    else if (lastData.x > 0 && dat.x <= 0)
                    {
                        PerformAction(gameTime, BindableAction.RIGHT, ActionState.RELEASED);
                    }

                    if (lastData.x >= 0 && dat.x < 0)
                    {
                        PerformAction(gameTime, BindableAction.LEFT, ActionState.PRESSED);
                    }
                    else if (lastData.x < 0 && dat.x >= 0)
                    {
                        PerformAction(gameTime, BindableAction.LEFT, ActionState.RELEASED);
                    }

                    if(Math.Abs(lastData.x)<0.5 && Math.Abs(dat.x)>0.5)
                    {
                        PerformAction(gameTime, BindableAction.RUN, ActionState.PRESSED);
                    }
                    else if(Math.Abs(lastData.x)>0.5 && Math.Abs(dat.x)<0.5)
                    {
                        PerformAction(gameTime, BindableAction.RUN, ActionState.RELEASED);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends a synthetic binding action through KeyBindingsHandler with the current global
        /// mouse position. The gameplay input object is passed only in GameState; other states get
        /// null.
        /// </summary>
        private static void PerformAction(GameTime gameTime, BindableAction bindableAction, ActionState actionState)
        {
            Vector2 inGameMousePos = GameInput.GetGlobalMousePosition();
            if (SpaceGame.GetState() is GameState)
            {
                GameState gstate = (SpaceGame.GetState() as GameState);
                KeyBindingsHandler.PerformAction(bindableAction, actionState, SpaceGame._playerEntity, gameTime, SpaceGame._hud, gstate._input, inGameMousePos.X, inGameMousePos.Y);
            }
            else
            {
                KeyBindingsHandler.PerformAction(bindableAction, actionState, SpaceGame._playerEntity, gameTime, SpaceGame._hud, null, inGameMousePos.X, inGameMousePos.Y);
            }
        }

        /// <summary>
        /// Pulses the right pad. The duration is in microseconds, and anything above ushort's 65535
        /// cannot be expressed.
        /// </summary>
        public static void ControllerHapticVibration(ushort microseconds)
        {
            SteamController.TriggerHapticPulse(_curController, ESteamControllerPad.k_ESteamControllerPad_Right, microseconds);
        }

        /// <summary>
        /// Game-side names for the three action sets. GetActionSetHandle turns them into Steam
        /// handles.
        /// </summary>
        public enum ControllerActionSet
        {
            INGAME_CONTROLS = 0,
            INVENTORY_MENU_CONTROLS = 1,
            MENU_CONTROLS = 2
        }

        public static ControllerActionSetHandle_t GetCurrentActionSetHandle()
        {
            return SteamController.GetCurrentActionSet(_curController);
        }

        /// <summary>
        /// Filled by GetActionSetHandles. Until then they hold default handles.
        /// </summary>
        private static ControllerActionSetHandle_t _inGameControlsActionSetHandle;
        private static ControllerActionSetHandle_t _inventoryMenuActionSetHandle;
        private static ControllerActionSetHandle_t _menuControlsActionSetHandle;

        /// <summary>
        /// Must be called once before controller polling does anything. A second call throws,
        /// because Dictionary.Add rejects the existing keys. The quoted action and set names have
        /// to match those in the game's controller configuration.
        /// </summary>
        public static void GetActionSetHandles()
        {
            _digitalActionHandleByBindableActionDict.Add(BindableAction.TOGGLE_INVENTORY, SteamController.GetDigitalActionHandle("inventory"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.SCROLL_LEFT, SteamController.GetDigitalActionHandle("scroll_left"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.SCROLL_RIGHT, SteamController.GetDigitalActionHandle("scroll_right"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.SCROLL_UP, SteamController.GetDigitalActionHandle("scroll_up"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.SCROLL_DOWN, SteamController.GetDigitalActionHandle("scroll_down"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.JUMP, SteamController.GetDigitalActionHandle("jump"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.RELOAD, SteamController.GetDigitalActionHandle("reload"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.HOLSTER, SteamController.GetDigitalActionHandle("holster"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.KICK, SteamController.GetDigitalActionHandle("kick"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.CROUCH, SteamController.GetDigitalActionHandle("crouch"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.QUICK_SLOT_1, SteamController.GetDigitalActionHandle("quickslot1"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.QUICK_SLOT_2, SteamController.GetDigitalActionHandle("quickslot2"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.DODGE, SteamController.GetDigitalActionHandle("dodge"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.WRIST_GRAB_LASER, SteamController.GetDigitalActionHandle("grab_laser"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.WRIST_LIGHT, SteamController.GetDigitalActionHandle("wrist_light"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.ESCAPE, SteamController.GetDigitalActionHandle("pause_menu"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.PRIMARY, SteamController.GetDigitalActionHandle("fire"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.SECONDARY, SteamController.GetDigitalActionHandle("alt_fire"));
            _digitalActionHandleByBindableActionDict.Add(BindableAction.USING_CURSOR, SteamController.GetDigitalActionHandle("using_cursor"));

            _analogActionHandleByBindableActionDict.Add(BindableAction.AIM, SteamController.GetAnalogActionHandle("Aim"));
            _analogActionHandleByBindableActionDict.Add(BindableAction.MOVE, SteamController.GetAnalogActionHandle("Move"));
            _analogActionHandleByBindableActionDict.Add(BindableAction.CURSOR, SteamController.GetAnalogActionHandle("Mouse Cursor"));

            _inGameControlsActionSetHandle = SteamController.GetActionSetHandle("InGameControls");
            _inventoryMenuActionSetHandle = SteamController.GetActionSetHandle("InventoryMenuControls");
            _menuControlsActionSetHandle = SteamController.GetActionSetHandle("MenuControls");
        }

        /// <summary>
        /// The set UpdateController makes active. It starts with in-game controls.
        /// </summary>
        static ControllerActionSet _actionSet = ControllerActionSet.INGAME_CONTROLS;

        /// <summary>
        /// Only records the request, and does nothing when Steam is not initialized. The switch
        /// itself happens on the next UpdateController with a controller connected.
        /// </summary>
        public static void ActivateControllerActionSet(ControllerActionSet actionSet)
        {
            if (!Initialized)
                return;

            _actionSet = actionSet;
        }

        /// <summary>
        /// Any value outside the three cases falls back to the menu-controls handle.
        /// </summary>
        public static ControllerActionSetHandle_t GetActionSetHandle(ControllerActionSet actionSet)
        {
            switch(actionSet)
            {
                case ControllerActionSet.INGAME_CONTROLS:
                    return _inGameControlsActionSetHandle;
                case ControllerActionSet.INVENTORY_MENU_CONTROLS:
                    return _inventoryMenuActionSetHandle;
                case ControllerActionSet.MENU_CONTROLS:
                    return _menuControlsActionSetHandle;
            }
            return _menuControlsActionSetHandle;
        }

        /// <summary>
        /// Restores the achievement's recipe on map entry without marking it as new. It relies on
        /// the local achievement table, so it does nothing before stats have loaded.
        /// </summary>
        public static void PlayerEnteredMap(PlayerEntity playerEntity)
        {
            if (GetAchievementAchieved("CHEEV_SHEEPICIDE"))
            {
                AddRecipeByName("Sheep Mask", false);
            }
        }

        /// <summary>
        /// Does nothing if the crafting window already lists a recipe with this exact,
        /// case-sensitive name, or if no configured recipe has it. Otherwise it adds the first
        /// configured match, through AddNewRecipe when newRecipe is true and through AddRecipe when
        /// false.
        /// </summary>
        public static void AddRecipeByName(string recipeName, bool newRecipe)
        {
            bool containsRecipe = false;
            foreach (Recipe content in SpaceGame._hud._craftingWindow._recipes)
            {
                if (content.Name == recipeName)
                {
                    containsRecipe = true;
                    break;
                }
            }

            if (!containsRecipe)
            {
                Recipe recipe = null;
                foreach (Recipe content in Config.GetRecipes())
                {
                    if (content.Name == recipeName)
                    {
                        recipe = content;
                        break;
                    }
                }

                if (recipe != null)
                {
                    if (newRecipe)
                    {
                        SpaceGame._hud._craftingWindow.AddNewRecipe(recipe);
                    }
                    else
                    {
                        SpaceGame._hud._craftingWindow.AddRecipe(recipe);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the local flag only for tracked ids, but always sends the unlock to Steam and
        /// stores at once. That store later triggers OnUserStatsStored. The special case expects
        /// SpaceGame._playerEntity to exist, since it is dereferenced there.
        /// </summary>
        public static void SetAchievementAchieved(string cheevID)
        {
            if (!Initialized)
                return;

            if (_achievementDict.ContainsKey(cheevID))
            {
                _achievementDict[cheevID].Achieved = true;
            }
            SteamUserStats.SetAchievement(cheevID);
            SteamUserStats.StoreStats();

            if(cheevID=="CHEEV_SHEEPICIDE")
            {
                if (SpaceGame._playerEntity.AIEntity.CanInterrupt())
                {
                    SpaceGame._playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_DISTRESSED, "I figured out a disturbing recipe.");
                }

                // Passes true so the recipe is added as new, unlike the quiet re-add in
                // PlayerEnteredMap.
                SteamHandler.AddRecipeByName("Sheep Mask", true);
            }
        }

        /// <summary>
        /// Reads only the local table, so it is false for untracked ids and for every id before
        /// stats have loaded.
        /// </summary>
        public static bool GetAchievementAchieved(string cheevID)
        {
            if(_achievementDict.ContainsKey(cheevID))
            {
                return _achievementDict[cheevID].Achieved;
            }
            return false;
        }

        /// <summary>
        /// Increments Count and sends it with SetStat, but does not store, so it persists only with
        /// a later UploadStats or achievement unlock. For example, with MaxVal 10 and IndicationMod
        /// 5, counts 1 and 5 show a progress popup and count 10 unlocks the linked achievement, if
        /// it is tracked and not yet achieved. Counts past MaxVal stay in the unlock branch and
        /// never show progress again.
        /// </summary>
        public static void IncrementStat(string statID)
        {
            if (!Initialized)
                return;

            if (_statDict.ContainsKey(statID))
            {
                SteamStat stat = _statDict[statID];
                stat.Count++;
                SteamUserStats.SetStat(statID, stat.Count);

                if (stat.Count >= stat.MaxVal)
                {
                    if (_achievementDict.ContainsKey(stat.CheevID))
                    {
                        if (!_achievementDict[stat.CheevID].Achieved)
                        {
                            SteamHandler.SetAchievementAchieved(stat.CheevID);
                        }
                    }
                }
                else if ((stat.Count == 1) || (stat.Count % stat.IndicationMod == 0))
                {
                    SteamUserStats.IndicateAchievementProgress(stat.CheevID, (uint)stat.Count, stat.MaxVal);
                }
            }
        }

        /// <summary>
        /// Sets Working before the asynchronous store. OnUserStatsStored clears it when Steam
        /// confirms.
        /// </summary>
        public static void UploadStats()
        {
            if (!Initialized)
                return;

            SteamHandler.Working = true;
            SteamUserStats.StoreStats();
        }

        /// <summary>
        /// Opens Steam's binding overlay for the controller in slot 0. It does nothing when Steam
        /// is not initialized.
        /// </summary>
        public static void ShowBindingPanel()
        {
            if (Initialized)
            {
                SteamController.ShowBindingPanel(_curController);
            }
        }
    }
}
