/*
 * Works out where user data lives and reads and writes settings.json. The root comes from the
 * SIGNS_OF_LIFE_USER_DATA environment variable, or else from a UserData folder under the current
 * directory, and the save, mod, workshop and schematic paths are built from it. The static
 * constructor sets these paths, so the path helpers work before Initialize runs. Initialize sets
 * them again, creates the folders, opens the players database once, then either loads settings or
 * writes the defaults. Settings are copied to and from the public static members of Settings by
 * reflection. The save folder is also scanned to list worlds and to pick a campaign world name
 * that no existing world uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SignsOfLife.Entities;
using SignsOfLife.Maps;

namespace SignsOfLife.IO
{
    /// <summary>
    /// The user-data folders under SIGNS_OF_LIFE_USER_DATA (Saves, Mods, Workshop, Schematics) and
    /// the settings file settings.json beside them.
    /// </summary>
    static class IOHandler
    {
        public const string SETTINGS_FILE = "settings.json";
        public const string PLAYERS_DB_FILE = "Players.s3db";
        public const string UNIVERSE_DB_EXTENSION = ".s3db";

        /// <summary>
        /// The root folder; every other path field is built from it by SetPaths.
        /// </summary>
        public static string _userDataPath;
        public static string _saveDirectoryPath;
        public static string FullModsPath;
        public static string FullWorkshopPath;
        public static string FullSchematicsPath;
        /// <summary>
        /// Root of the built-in JSON content; each sub-folder is loaded like a mod (Base is "sol").
        /// </summary>
        public static string LoadedVanillaPath = "Content/Runtime";

        /// <summary>
        /// Only one UpdateSettings call at a time builds the JSON and touches the .tmp file and
        /// settings.json.
        /// </summary>
        private static readonly object _settingsLock = new object();

        /// <summary>
        /// Runs on first use of the type, so fields like _saveDirectoryPath already hold a path
        /// when other classes read them before Initialize.
        /// </summary>
        static IOHandler()
        {
            SetPaths();
        }

        private static void SetPaths()
        {
            _userDataPath = Environment.GetEnvironmentVariable("SIGNS_OF_LIFE_USER_DATA");
            if (string.IsNullOrEmpty(_userDataPath))
            {
                // The relative folder is resolved against the process's current working directory.
                _userDataPath = Path.GetFullPath("UserData");
            }
            _saveDirectoryPath = Path.Combine(_userDataPath, "Saves");
            FullModsPath = Path.Combine(_userDataPath, "Mods");
            FullWorkshopPath = Path.Combine(_userDataPath, "Workshop");
            FullSchematicsPath = Path.Combine(_userDataPath, "Schematics");
        }

        /// <summary>
        /// Creates the user-data folders and reads the saved settings; a first start writes the
        /// defaults.
        /// </summary>
        public static void Initialize()
        {
            // Setting the paths again picks up the environment variable as it is now, not as it
            // was when the type was first touched.
            SetPaths();
            Directory.CreateDirectory(_saveDirectoryPath);
            Directory.CreateDirectory(FullModsPath);
            Directory.CreateDirectory(FullSchematicsPath);
            EnsureWorkshopDirectoryExists();
            try
            {
                // The using block is empty because opening and disposing the connection is all
                // that is done here; a failure is only logged, so startup goes on to the settings.
                using (SqliteConnection cn = SaveHandler.OpenPlayers())
                {
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine("Players database could not be opened: " + e.Message);
            }

            string settingsPath = Path.Combine(_userDataPath, SETTINGS_FILE);
            if (File.Exists(settingsPath))
            {
                try
                {
                    // Returning here skips the defaults, so a readable file is not rewritten. Keys
                    // that the file lacks keep whatever value Settings already holds. Only a read
                    // or parse failure of the whole file falls through to the defaults below.
                    ReadSettings(JObject.Parse(File.ReadAllText(settingsPath)));
                    return;
                }
                catch (Exception e)
                {
                    Logger.WriteLine("Settings could not be read, using defaults: " + e);
                }
            }
            SetDefaultSettings();
            // Writes the defaults, which also replaces a file that could not be parsed.
            UpdateSettings();
        }

        public static void EnsureWorkshopDirectoryExists()
        {
            // Directory.CreateDirectory throws on a null path, so the public field is rebuilt if
            // something has cleared it.
            if (FullWorkshopPath == null)
            {
                SetPaths();
            }
            Directory.CreateDirectory(FullWorkshopPath);
        }

        private static void SetDefaultSettings()
        {
            Settings.ResolutionX = 1280;
            Settings.ResolutionY = 720;
            Settings.ScreenModeIndex = 0;
            Settings.AntiAliasingIndex = 0;
            Settings.ShadowQualityIndex = 1;
            Settings.MusicVolume = 7;
            Settings.SoundFXVolume = 5;
            Settings.TooltipsActive = 1;
            Settings.SpriteFontSize = 1;
            Settings.AutoRun = 0;
            Settings.LastReadUpdatesVersionString = "";
        }

        /// <summary>
        /// Writes every public static field and settable property of Settings to settings.json.
        /// </summary>
        public static void UpdateSettings()
        {
            lock (_settingsLock)
            {
                JObject json = new JObject();
                foreach (PropertyInfo property in typeof(Settings).GetProperties(BindingFlags.Public | BindingFlags.Static))
                {
                    // Only writable properties are saved, which matches ReadSettings, since it can
                    // only assign writable ones.
                    if (property.CanWrite)
                    {
                        // A null value is stored as an empty string rather than as a JSON null.
                        json[property.Name] = JToken.FromObject(property.GetValue(null) ?? "");
                    }
                }
                foreach (FieldInfo field in typeof(Settings).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    // Fields whose names start with an underscore are left out of the file.
                    if (!field.Name.StartsWith("_"))
                    {
                        json[field.Name] = JToken.FromObject(field.GetValue(null) ?? "");
                    }
                }
                try
                {
                    Directory.CreateDirectory(_userDataPath);
                    string settingsPath = Path.Combine(_userDataPath, SETTINGS_FILE);
                    // The JSON is written to a .tmp file first, so a failure while writing leaves
                    // the old settings.json untouched. File.Move will not replace an existing
                    // file, so the old file is deleted before the move.
                    File.WriteAllText(settingsPath + ".tmp", json.ToString(Formatting.Indented));
                    if (File.Exists(settingsPath))
                    {
                        File.Delete(settingsPath);
                    }
                    File.Move(settingsPath + ".tmp", settingsPath);
                }
                catch (Exception e)
                {
                    Logger.WriteLine("Settings could not be saved: " + e);
                }
            }
        }

        /// <summary>
        /// Each JSON key is matched by exact name, first to a writable public static property of
        /// Settings and then to a public static field. Unknown keys are skipped. A value that
        /// cannot be converted to the member's type is logged and skipped, and the other keys are
        /// still applied.
        /// </summary>
        private static void ReadSettings(JObject json)
        {
            foreach (JProperty entry in json.Properties())
            {
                try
                {
                    PropertyInfo property = typeof(Settings).GetProperty(entry.Name, BindingFlags.Public | BindingFlags.Static);
                    if (property != null && property.CanWrite)
                    {
                        property.SetValue(null, entry.Value.ToObject(property.PropertyType));
                        continue;
                    }
                    FieldInfo field = typeof(Settings).GetField(entry.Name, BindingFlags.Public | BindingFlags.Static);
                    if (field != null)
                    {
                        field.SetValue(null, entry.Value.ToObject(field.FieldType));
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLine("Setting " + entry.Name + " ignored: " + e.Message);
                }
            }
        }

        public static string GetUniverseDBPath(string universeName)
        {
            // For example, the universe "Alpha" maps to Saves/Alpha.s3db.
            return Path.Combine(_saveDirectoryPath, universeName + UNIVERSE_DB_EXTENSION);
        }

        public static string GetPlayersDBPath()
        {
            return Path.Combine(_saveDirectoryPath, PLAYERS_DB_FILE);
        }

        /// <summary>
        /// Every world of every universe database in the save folder, in creation order.
        /// </summary>
        public static List<MapData> GetExistingMapsData()
        {
            List<MapData> maps = new List<MapData>();
            if (!Directory.Exists(_saveDirectoryPath))
            {
                return maps;
            }
            // The players database has the same extension, so it is picked up by this pattern and
            // then filtered out by a case-insensitive name check.
            foreach (string file in Directory.GetFiles(_saveDirectoryPath, "*" + UNIVERSE_DB_EXTENSION))
            {
                if (string.Equals(Path.GetFileName(file), PLAYERS_DB_FILE, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                try
                {
                    using (SqliteConnection cn = new SqliteConnection(SaveHandler.ConnectionString(file)))
                    {
                        cn.Open();
                        using (SqliteCommand cmd = cn.CreateCommand())
                        {
                            // The reader below takes columns by index in this order: 0 is the
                            // name, 1 the universe, 2 the generation type and 3 the size. Worlds
                            // within one database come out by MapId; across databases they follow
                            // the order Directory.GetFiles returns.
                            cmd.CommandText = "SELECT MapName, UniverseName, MapGenType, MapSize FROM maps ORDER BY MapId;";
                            using (SqliteDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    maps.Add(new MapData((MapGenType)reader.GetInt32(2), (MapSize)reader.GetInt32(3), reader.GetString(1), reader.GetString(0)));
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A database that cannot be opened or queried is skipped, and worlds from the
                    // other files are still returned.
                    Logger.WriteLine("Could not read worlds from " + file + ": " + e.Message);
                }
            }
            return maps;
        }

        /// <summary>
        /// The name of the world the player's campaign continues on after the asteroid; a number is
        /// added when a world of that name exists already.
        /// </summary>
        public static string GetCampaignWorldMapName(PlayerEntity playerEntity)
        {
            string baseName = "New Earth";
            if (playerEntity != null && !string.IsNullOrWhiteSpace(playerEntity.Name))
            {
                baseName = playerEntity.Name.Trim() + "'s New Earth";
            }
            List<MapData> existing = GetExistingMapsData();
            string name = baseName;
            // The lambda captures name, so each check tests the latest candidate against every
            // world in every universe, ignoring case. For example, if "Ana's New Earth" and "Ana's
            // New Earth 2" both exist, the result is "Ana's New Earth 3".
            for (int i = 2; existing.Exists(m => string.Equals(m._mapName, name, StringComparison.OrdinalIgnoreCase)); i++)
            {
                name = baseName + " " + i;
            }
            return name;
        }
    }
}
