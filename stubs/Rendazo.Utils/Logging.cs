// Stand-in for the maker's general library Rendazo.Utils (logging part), which cannot be had: appends log lines
// to a log file and never throws.
using System;
using System.IO;
using Rendazo.Utils.Interfaces;

namespace Rendazo.Utils.Interfaces
{
    public enum RendazoLogLevel
    {
        Debug,
        Normal,
        Fehler
    }

    public enum RendazoLoggingCategory
    {
        TraceData,
        Normal,
        Warning
    }
}

namespace Rendazo.Utils.Classes
{
    public static class DefaultLogging
    {
        private static readonly object Sync = new object();

        /// <summary>Messages below this level are left out.</summary>
        public static RendazoLogLevel LogLevel { get; set; } = RendazoLogLevel.Normal;

        /// <summary>The log file; the program's log folder is set by the host.</summary>
        public static string LogFile { get; set; } = Path.Combine(Path.GetTempPath(), "Rendazo", "DalraNex.log");

        public static void Log(Exception exception)
        {
            Write(RendazoLogLevel.Fehler, exception?.ToString());
        }

        public static void Log(RendazoLoggingCategory category, string message)
        {
            var level = category == RendazoLoggingCategory.TraceData ? RendazoLogLevel.Debug
                : category == RendazoLoggingCategory.Normal ? RendazoLogLevel.Normal : RendazoLogLevel.Fehler;
            Write(level, category + ": " + message);
        }

        public static void LogExceptionMessage(string message)
        {
            Write(RendazoLogLevel.Fehler, message);
        }

        private static void Write(RendazoLogLevel level, string text)
        {
            if (level < LogLevel)
            {
                return;
            }
            try
            {
                lock (Sync)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {text}{Environment.NewLine}");
                }
            }
            catch (Exception)
            {
                // Logging never breaks the caller.
            }
        }
    }
}
