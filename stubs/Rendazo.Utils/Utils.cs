// Stand-in for the maker's general library Rendazo.Utils (program file and version helpers), which cannot be had.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Rendazo.Utils.Classes
{
    public static class Utils
    {
        /// <summary>The full path of the running program file (of this library where no program file runs, e.g. under a test host).</summary>
        public static string GetExecuting()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            return entry != null ? entry.Location : new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
        }

        /// <summary>The folder of the running program.</summary>
        public static string GetExecutingDirectory()
        {
            return Path.GetDirectoryName(GetExecuting());
        }

        /// <summary>The version of the product (this library's callers).</summary>
        public static Version GetVersion()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).GetName().Version;
        }

        /// <summary>The file version of the given file, or null when it has none.</summary>
        public static Version GetVersion(string path)
        {
            string fileVersion = File.Exists(path) ? FileVersionInfo.GetVersionInfo(path).FileVersion : null;
            return Version.TryParse(fileVersion, out Version version) ? version : null;
        }
    }
}
