using System;
using System.Diagnostics;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;
using log4net.Util;
using SignsOfLife.Annotations;

namespace SignsOfLife
{
    static class Logger
    {
        static readonly ILog Log = LogManager.GetLogger("Logger");

        #region Implementation

        /// <summary>
        /// Level flags are cached once in the static constructor, after XmlConfigurator.Configure
        /// runs; later configuration changes do not alter which calls are written.
        /// </summary>
        static readonly bool _isDebugEnabled;
        static readonly bool _isInfoEnabled;
        static readonly bool _isErrorEnabled;
        static readonly bool _isWarnEnabled;
        static readonly bool _isFatalEnabled;


        static Logger()
        {
            // Must run before the level flags are read (an unconfigured repository reports every
            // level off) and before the appender loop below, which reads the appenders that this
            // call creates.
            XmlConfigurator.Configure();

            _isDebugEnabled = Log.IsDebugEnabled;
            _isInfoEnabled = Log.IsInfoEnabled;
            _isErrorEnabled = Log.IsErrorEnabled;
            _isWarnEnabled = Log.IsWarnEnabled;
            _isFatalEnabled = Log.IsFatalEnabled;


            // Hack to fix log's destination file name under windows vs unix.
            // TL;DR: Because at 11/2014 log4net's PatternString was puting '\' instead of '/', and this is just a 
            // silly hack to fix that.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                var hierarchy = LogManager.GetRepository() as Hierarchy;
                if (hierarchy != null)
                {
                    IAppender[] appenders = hierarchy.GetAppenders();
                    if (appenders != null)
                        foreach (IAppender appender in appenders)
                        {
                            if (appender is FileAppender)
                            {
                                var fileAppender = appender as FileAppender;
                                (appender as FileAppender).File = (appender as FileAppender).File.Replace("\\", Path.DirectorySeparatorChar.ToString());
                                // log4net reads File only when options are activated, so without
                                // this call the changed path is ignored.
                                fileAppender.ActivateOptions();
                            }
                        }
                } //if
            }
            // Done with hack.
        } //logger constructor

        #endregion // Implementation


        #region API

        [StringFormatMethod("message")]
        public static void WriteLine(string message, params object[] paramList)
        {
            // The check skips building the string and walking the stack when the level is off.
            if (_isInfoEnabled)
            {
                var fullMessage = "[" + DateTime.Now + "] " + Format(message, paramList);
                Log.Info(fullMessage);
            }
        }

        [StringFormatMethod("message")]
        public static void Echo(string message, params object[] paramList)
        {
            if (_isDebugEnabled)
            {
                var fullMessage = "[" + DateTime.Now + "] " + Format(message, paramList);
                Log.Debug(fullMessage);
            }
        }

        [StringFormatMethod("message")]
        public static void Debug(string message, params object[] paramList)
        {
            if (_isDebugEnabled)
            {
                var fullMessage = "[" + DateTime.Now + "] " + ExtractInfo() + Format(message, paramList);
                Log.Debug(fullMessage);
            }
        }

        [StringFormatMethod("message")]
        public static void Info(string message, params object[] paramList)
        {
            if (_isInfoEnabled)
            {
                var fullMessage = "[" + DateTime.Now + "] " + ExtractInfo() + Format(message, paramList);
                Log.Info(fullMessage);
            }
        }

        [StringFormatMethod("message")]
        public static void Warn(string message, params object[] paramList)
        {
            if (_isWarnEnabled)
            {
                var fullMessage = "[" + DateTime.Now + "] " + ExtractInfo() + Format(message, paramList);
                Log.Warn(fullMessage);
            }
        }

        [StringFormatMethod("message")]
        public static void Error(Exception e, string message, params object[] paramList)
        {
            if (_isErrorEnabled)
            {
                var fullMessage = "[" + DateTime.Now + "] " + ExtractInfo() + Format(message, paramList);
                Log.Error(fullMessage, e);
            }
        }

        [StringFormatMethod("message")]
        public static void Error(string message, params object[] paramList)
        {
            if (_isErrorEnabled)
            {
                var fullMessage = "[" + DateTime.Now + "] " + ExtractInfo() + Format(message, paramList);
                Log.Error(fullMessage);
            }
        }

        [StringFormatMethod("message")]
        public static void Fatal(string message, params object[] paramList)
        {
            if (_isFatalEnabled)
            {
                var fullMessage = "[" + DateTime.Now + "] " + ExtractInfo() + Format(message, paramList);
                Log.Fatal(fullMessage);
            }
        }

        [StringFormatMethod("message")]
        public static void Fatal(Exception exception, string message, params object[] paramList)
        {
            if (_isFatalEnabled)
            {
                var fullMessage = "[" + DateTime.Now + "] " + ExtractInfo() + Format(message, paramList);
                Log.Fatal(fullMessage, exception);
            }
        }

        #endregion // API


        private static string ExtractInfo()
        {
            // Depth 2 skips ExtractInfo and the public Logger method, reaching the caller; calling
            // this from any other depth reports the wrong frame.
            var frame = new StackFrame(2, true);
            string fileName = Path.GetFileName(frame.GetFileName());
            string methodName = frame.GetMethod().Name;
            int line = frame.GetFileLineNumber();
            // Without debug symbols the line number is 0, so it is left out; the file name can
            // then be null as well, which prints as empty.
            if(line > 0)
                return "File:" + fileName + ":" + line + " - Method:" + methodName + " - ";
            else
                return "File:" + fileName + " - Method:" + methodName + " - ";
        }

        [StringFormatMethod("message")]
        private static string Format(string message, object[] paramList)
        {
            // With no arguments the message goes out as is, so braces in plain text do not throw a
            // FormatException.
            return (paramList != null && paramList.Length > 0)
                ? String.Format(message, paramList)
                : message;
        } 
    } //clss


    /// <summary>
    /// Convert the specified .NET <see cref="Environment.SpecialFolder"/>,
    /// named by the Option, to its folder path.
    /// </summary>
    /// <example>
    /// <conversionPattern value="%special_folder{CommonApplicationData}" />
    /// </example>
    public class SpecialFolderPatternConverter : PatternConverter
    {
        /// <summary>
        /// Write the property value to the output
        /// </summary>
        /// <param name="writer"><see cref="TextWriter"/> that will receive the formatted result.</param>
        /// <param name="state">The state object on which the pattern converter should be executed.</param>
        /// <remarks>
        /// <para>
        /// Writes the special folder path name to the output <paramref name="writer"/>.
        /// </para>
        /// </remarks>
        protected override void Convert(TextWriter writer, object state) {
            // Option is the text inside the braces of the pattern, matched regardless of case; a
            // name that is not a SpecialFolder member makes Enum.Parse throw.
            var specialFolder = (Environment.SpecialFolder)Enum.Parse(typeof (Environment.SpecialFolder), Option, true);
            writer.Write(Environment.GetFolderPath(specialFolder));
        }
    }
}
