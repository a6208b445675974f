// Stand-in for the maker's general library Rendazo.Utils (logging manager), which cannot be had: the program's
// install name and log folders.
using System.IO;

namespace Rendazo.Utils.Classes
{
    public static class LoggingManager
    {
        /// <summary>The installed program's name, used as a folder name.</summary>
        public static string GetInstallProgramName()
        {
            return "DalraNex 2022";
        }

        public static string GetLogDirectory()
        {
            return Directory.CreateDirectory(Path.GetDirectoryName(DefaultLogging.LogFile)).FullName;
        }

        public static string GetLetsTradeLogDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(GetLogDirectory(), "LT")).FullName;
        }
    }
}
