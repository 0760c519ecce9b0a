/*
 * Run builds a text report of the version, local time, OS and given message, saves it in a Crashes
 * folder and echoes it to standard error. ReportPath holds the saved file's path once Run gets
 * that far.
 */
using System;
using System.IO;

namespace SignsOfLife.CrashReporter
{
    /// <summary>
    /// Writes a crash report into the user data folder (SIGNS_OF_LIFE_USER_DATA/Crashes) and
    /// prints it to the console.
    /// </summary>
    internal class CrashReport
    {
        private string _message;

        public CrashReport(string message)
        {
            _message = message;
        }

        public string ReportPath { get; private set; }

        public void Run()
        {
            string report = "Signs of Life " + SpaceGame.VERSION_STRING + " crash report" + Environment.NewLine
                + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine
                + Environment.OSVersion + Environment.NewLine + Environment.NewLine
                + _message + Environment.NewLine;

            string userData = Environment.GetEnvironmentVariable("SIGNS_OF_LIFE_USER_DATA");
            // An unset or empty variable falls back to the application's base directory.
            if (string.IsNullOrEmpty(userData))
            {
                userData = AppDomain.CurrentDomain.BaseDirectory;
            }
            string dir = Path.Combine(userData, "Crashes");
            // CreateDirectory does nothing when the folder exists, so later crashes reuse it.
            Directory.CreateDirectory(dir);
            // The time is read again here, so the file name can differ slightly from the time
            // inside the report.
            ReportPath = Path.Combine(dir, "crash_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt");
            File.WriteAllText(ReportPath, report);

            // If the write throws, these console lines are not reached.
            Console.Error.WriteLine(report);
            Console.Error.WriteLine("Crash report written to " + ReportPath);
        }
    }
}
