using System;
using System.IO;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.UI.Controls.Helpers;
using Rendazo.Utils.Classes;
using Microsoft.Win32;

namespace Rendazo.DalraNex.Services
{
    public static class FileDialog
    {
        /// <summary>
        /// The get falls back to My Documents when the stored folder no longer exists. The set
        /// stores the folder in the database scope under "Default"/"InitialDir".
        /// </summary>
        public static string InitialDir
        {
            get
            {
                var initialDir = Config.GetStringProperty("Default", "InitialDir", SpecialFolders.GetMyDocumentsDirectory());
                if (!Directory.Exists(initialDir))
                {
                    return SpecialFolders.GetMyDocumentsDirectory();
                }
                return initialDir;
            }
            set
            {
                Config.SetProperty(Config.Scope.Database, "Default", "InitialDir", value);
            }
        }

        /// <summary>
        /// Starts in the folder last remembered through InitialDir.
        /// </summary>
        public static string Save(string defaultExt, string filter)
        {
            return Save(defaultExt, filter, string.Empty);
        }

        /// <summary>
        /// Save file handling with custom file name
        /// </summary>
        /// <param name="defaultExt">Extension for files</param>
        /// <param name="filter">Use the pipe character '|' to separate the filter strings. The following example shows how to construct a filter string:
        /// Title|*.xls;*.xlsx|All files (*.*)|*.*
        ///</param>
        /// <param name="filename">The names of selected files in the File Dialog as a string.</param>
        /// <returns></returns>
        public static string Save(string defaultExt, string filter, string filename)
        {
            return Save(defaultExt, filter, filename, InitialDir);
        }

        /// <summary>
        /// Save file handling with custom file name
        /// </summary>
        /// <param name="defaultExt">Extension for files</param>
        /// <param name="filter">Use the pipe character '|' to separate the filter strings. The following example shows how to construct a filter string:
        /// Title|*.xls;*.xlsx|All files (*.*)|*.*
        ///</param>
        /// <param name="filename">The names of selected files in the File Dialog as a string.</param>
        /// <param name="inititialDir"></param>
        /// <returns></returns>
        public static string Save(string defaultExt, string filter, string filename, string inititialDir)
        {
            try
            {
                var dlg = new SaveFileDialog
                {
                    InitialDirectory = CheckInitialDir(inititialDir)
                };

                // Only the file name is kept, without illegal characters, because the folder comes
                // from InitialDirectory.
                if (!string.IsNullOrEmpty(filename))
                {
                    dlg.FileName = PathInfo.RemoveIllegalCharacter(Path.GetFileName(filename));
                }

                dlg.DefaultExt = defaultExt;
                dlg.Filter = filter;

                // ShowDialog returns a nullable bool, and both null and false (cancel) give an
                // empty string.
                if (dlg.ShowDialog() != true)
                {
                    return string.Empty;
                }

                // Remembers the folder of the chosen file for the next Save or Open.
                InitialDir = Path.GetDirectoryName(dlg.FileName);
                return dlg.FileName;
            }
            catch (Exception ex)
            {
                // Errors are logged and give an empty string, the same result a caller sees on
                // cancel.
                DefaultLogging.Log(ex);
                return string.Empty;
            }
        }


        /// <summary>
        /// Open file handling with custom file name
        /// </summary>
        /// <param name="defaultExt">Extension for files</param>
        /// <param name="filter">Use the pipe character '|' to separate the filter strings. The following example shows how to construct a filter string:
        /// Title|*.xls;*.xlsx|All files (*.*)|*.*
        ///</param>
        /// <param name="filename">The names of selected files in the File Dialog as a string.</param>
        /// <param name="inititialDir"></param>
        /// <returns></returns>
        public static string Open(string defaultExt, string filter, string filename, string inititialDir)
        {
            try
            {
                var dlg = new OpenFileDialog
                {
                    InitialDirectory = CheckInitialDir(inititialDir)
                };

                if (!string.IsNullOrEmpty(filename))
                {
                    dlg.FileName = PathInfo.RemoveIllegalCharacter(Path.GetFileName(filename));
                }

                dlg.DefaultExt = defaultExt;
                dlg.Filter = filter;

                if (dlg.ShowDialog() != true)
                {
                    return string.Empty;
                }

                // Remembers the folder of the chosen file for the next Save or Open.
                InitialDir = Path.GetDirectoryName(dlg.FileName);
                return dlg.FileName;
            }
            catch (Exception ex)
            {
                DefaultLogging.Log(ex);
                return string.Empty;
            }
        }


        /// <summary>
        /// A folder that does not exist gives an empty string, so the dialog chooses its own start.
        /// An existing relative path is replaced by the database directory.
        /// </summary>
        private static string CheckInitialDir(string directory)
        {
            if (!Directory.Exists(directory))
            {
                return string.Empty;
            }
            if (Path.IsPathRooted(directory))
            {
                return directory;
            }
            return SpecialFolders.GetDatabaseDirectory(true);
        }

        /// <summary>
        /// Öffnen eines Dateiauswahldialogs mit Namensimport.
        /// Der initialDir wird abhängig von scope kann. scope sind alphanumerische
        /// Zeichenfolgen oder auch Pfade
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="scope">domain oder aber auch Pfade als Schlüssel, um mehrere initialDirs zu verwalten</param>
        /// <returns></returns>
        public static string OpenFile(string filter, string scope)
        {
            return OpenFile(filter, scope, "");
        }

        /// <summary>
        /// Öffnen eines Dateiauswahldialogs mit Namensimport.
        /// Der initialDir wird abhängig von scope kann. scope sind alphanumerische
        /// Zeichenfolgen oder auch Pfade
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="scope">domain oder aber auch Pfade als Schlüssel, um mehrere initialDirs zu verwalten</param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string OpenFile(string filter, string scope, string filename)
        {
            try
            {
                // Each scope has its own remembered folder under the "FileDialog" section.
                var initialDir = GetInitialDirByScope(scope);
                var dlg = new OpenFileDialog { InitialDirectory = initialDir };
                // A file name is preselected only when that file exists.
                if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                {
                    dlg.FileName = PathInfo.RemoveIllegalCharacter(Path.GetFileName(filename));
                }

                dlg.Filter = filter;

                if (dlg.ShowDialog() != true)
                {
                    return string.Empty;
                }

                SetInitialDirByScope(scope, dlg.FileName);
                return dlg.FileName;
            }
            catch (Exception ex)
            {
                DefaultLogging.Log(ex);
                return string.Empty;
            }
        }

        private static string GetInitialDirByScope(string scope)
        {
            // A missing folder falls back to the personal directory, not to the My Documents
            // default used for the lookup.
            var initialDir = Config.GetStringProperty("FileDialog", scope, SpecialFolders.GetMyDocumentsDirectory());
            if (!Directory.Exists(initialDir))
            {
                return SpecialFolders.GetPersonalDirectory(true);
            }
            return initialDir;
        }

        private static void SetInitialDirByScope(string scope, string filename)
        {
            Config.SetProperty(Config.Scope.Database, "FileDialog", scope, Path.GetDirectoryName(filename));
        }
    }
}
