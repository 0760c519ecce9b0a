using System;
using NLua;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// The one Lua state that mod scripts run in. A script returns a table of hook functions;
    /// each GetLuaTable call runs the file again, so every caller gets its own table.
    /// </summary>
    static class LuaHandler
    {
        private static Lua _lua;
        private static readonly object _luaLock = new object();

        public static void Initialize()
        {
            lock (_luaLock)
            {
                if (_lua != null)
                {
                    _lua.Dispose();
                }
                _lua = new Lua();
                _lua.LoadCLRPackage();
            }
        }

        private static Lua GetLua()
        {
            if (_lua == null)
            {
                Initialize();
            }
            return _lua;
        }

        /// <summary>
        /// Lets require find modules by the given pattern, e.g. "Mods/MyMod/?.lua".
        /// </summary>
        public static void AddPackagePath(string path)
        {
            lock (_luaLock)
            {
                Lua lua = GetLua();
                string packagePath = lua["package.path"] as string ?? "";
                string fullPattern = path.Replace('\\', '/');
                if (!packagePath.Contains(fullPattern))
                {
                    lua["package.path"] = packagePath + ";" + fullPattern;
                }
            }
        }

        /// <summary>
        /// Runs the script and returns the table it returns; a script that returns no table gives
        /// null, and a script error is logged and gives null.
        /// </summary>
        public static LuaTable GetLuaTable(string scriptPath)
        {
            lock (_luaLock)
            {
                try
                {
                    object[] results = GetLua().DoFile(scriptPath);
                    if (results != null && results.Length > 0)
                    {
                        return results[0] as LuaTable;
                    }
                    Logger.WriteLine("Lua script returned no table: " + scriptPath);
                }
                catch (Exception e)
                {
                    Logger.WriteLine("Lua script failed: " + scriptPath + ", " + e.Message);
                }
                return null;
            }
        }
    }
}
