/*
 * Starts the game process. It sets process environment variables and copies the native libraries
 * for the current bitness from the x64 or x86 subfolder into the executable's folder. It then
 * takes a machine-wide named mutex and runs the game inside using blocks, so the game and the
 * mutex are disposed on exit. Unhandled exceptions go to MyHandler, which logs them, prepares the
 * game for exit and launches the crash reporter.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using SignsOfLife.CrashReporter;
using SignsOfLife.Properties;

namespace SignsOfLife
{
    internal static class Program
    {
        [STAThread]
        [HandleProcessCorruptedStateExceptions]
        private static void Main(string[] args)
        {
            // Set for this process only; child processes inherit it.
            Environment.SetEnvironmentVariable("TERM", "XTERM", EnvironmentVariableTarget.Process);

            // Folder of the running assembly: CodeBase is a file URI, so it is turned into a local
            // path first.
            string fullName = Path.GetDirectoryName( new Uri(typeof( Program ).Assembly.CodeBase ).LocalPath );
            // A 64-bit process can load only 64-bit native libraries, so the source subfolder
            // follows the process's bitness.
            string winFolder = Environment.Is64BitProcess
                ? "/x64/"
                : "/x86/";
            var sqlitePath = fullName + winFolder + "sqlite3.dll";

            var sqlitePathAssemblyStr = fullName + "/" + "sqlite3.dll";

            // copy the steam constructing dll
            var steamConstructingDllPath = fullName + winFolder + "CSteamworks.dll";

            // copy the steam constructing dll into assembly
            var steamConstructingDllPathAssemblyStr = fullName + "/" + "CSteamworks.dll";

            // copy the lua lib dll
            var luaDllPath = fullName + winFolder + "lua53.dll";

            var luaDllPathAssemblyStr = fullName + "/" + "lua53.dll";

            // copy the steam_api64.dll dll
            var steamApiPath = fullName + winFolder + (Environment.Is64BitProcess
                                   ? "steam_api64.dll"
                                   : "steam_api.dll");

            // The copy keeps its bitness-specific file name in the root folder.
            var steamApiPathAssemblyStr = fullName + "/" + (Environment.Is64BitProcess
                                              ? "steam_api64.dll"
                                              : "steam_api.dll");



            // Per-user data folder under the personal documents folder, exposed to the rest of the
            // process through an environment variable.
            Environment.SetEnvironmentVariable(
                "SIGNS_OF_LIFE_USER_DATA",
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "My Games",
                    "Signs of Life")
            );

            // All copies share one try block, so the first failure skips the remaining copies and
            // is logged, and startup goes on. Existing files are overwritten.
            try
            {
                if (Environment.Is64BitProcess)
                    Logger.WriteLine("Is64Bit");
                else
                    Logger.WriteLine("NOT64Bit");

                Logger.WriteLine("Attempting to copy dll from path: " + sqlitePath + " to root");
                File.Copy(sqlitePath, sqlitePathAssemblyStr, true);
                Logger.WriteLine("Copy Succeeded");

                Logger.WriteLine("Attempting to copy dll from path: " + steamConstructingDllPath + " to root");
                File.Copy(steamConstructingDllPath, steamConstructingDllPathAssemblyStr, true);
                Logger.WriteLine("Copy Succeeded");

                Logger.WriteLine("Attempting to copy dll from path: " + steamApiPath + " to root");
                File.Copy(steamApiPath, steamApiPathAssemblyStr, true);
                Logger.WriteLine("Copy Succeeded");

                Logger.WriteLine("Attempting to copy dll from path: " + luaDllPath + " to root");
                File.Copy(luaDllPath, luaDllPathAssemblyStr, true);
                Logger.WriteLine("Copy Succeeded");
            }
            catch (Exception e)
            {
                Logger.WriteLine("Copying of sqlite dll failed: " + e);
            }

            // The Global\\ prefix makes the name visible across all sessions on the machine. The
            // mutex starts unowned.
            using (var mutex = new Mutex(false, "Global\\" + Resources.AppGuid))
            {
                // Another instance of this process is already running. An instance that ended
                // while holding the mutex leaves it abandoned; the wait then owns it.
                bool acquired;
                try
                {
                    // A zero timeout tests ownership without blocking.
                    acquired = mutex.WaitOne(0, false);
                }
                catch (AbandonedMutexException)
                {
                    acquired = true;
                }
                if (!acquired)
                {
                    try
                    {
                        new CrashReport("Another instance of Signs of Life is already running.").Run();
                    }
                    catch
                    {
                        Logger.Warn("Crash Reporting Failed");
                    }
                }

                Console.WriteLine("--- Displaying Console ---");
                Logger.WriteLine("--- Enter Main ---");
                Logger.WriteLine("Args passed: " + string.Join(",", args));
                AppDomain currentDomain = AppDomain.CurrentDomain;
                // Hooked before the game is constructed, so crashes during construction and Run
                // reach MyHandler.
                currentDomain.UnhandledException += MyHandler;
                Logger.WriteLine(" ---- Initializing " + currentDomain.FriendlyName + " ---- ");
                using (SpaceGame spaceGame = new SpaceGame())
                {
                    Logger.WriteLine("Initialized. Starting game.");
                    spaceGame.Run();
                }

                Console.WriteLine("--- EXIT MAIN ---");
            }
        }

        /// <summary>
        /// Logs the crash as fatal, and if the second fatal log throws, writes both exceptions as
        /// plain lines instead. It then asks the running game to prepare for exit and opens the
        /// crash reporter with the exception text, waiting two seconds afterwards. A failure in
        /// PrepareExit skips the reporter, while a failure in the reporter alone is only logged.
        /// </summary>
        static void MyHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception ex = (Exception)args.ExceptionObject;
            Logger.Fatal(ex, "UNHANDLED CRASH: {0}", ex.Message);
            try
            {
                Logger.Fatal(ex, "GAME CRASH: {0}", ex.Message);
            }
            catch( Exception e )
            {
                if( e != null )
                {
                    Logger.WriteLine("Something Bad Happened:");
                    Logger.WriteLine(e.ToString());
                }

                if( ex != null )
                {
                    Logger.WriteLine("Original Crash:");
                    Logger.WriteLine(ex.ToString());
                }
            }
            try
            {
                var instance = SpaceGame.GetInstance();
                instance.PrepareExit();
                Logger.WriteLine("Prepared Exit State");
                // Try to run the crash reporter.
                try
                {
                    var exString = "Unknown exception";
                    if (ex != null)
                        exString = ex.ToString();
                    new CrashReport(exString).Run();
                    Thread.Sleep(2000);
                }
                catch
                {
                    Logger.WriteLine("Crash Reporting Failed");
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine("Something bad happened trying to show crash report tool:");
                Logger.WriteLine(e.ToString());
            }
        }
    }
}
