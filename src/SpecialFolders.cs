using System;
using System.Configuration;
using System.Globalization;
using System.IO;

using Rendazo.DalraNex.Services.Configurations.Einstellungen;
using Rendazo.DalraNex.Services.FileAccess.Interfaces;
using Rendazo.DalraNex.Services.LicenseAccess;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services
{
    public static class SpecialFolders
    {        
        public enum ReplaceDirection
        {
            RelativToAbsolute,
            AbsoluteToRelative

        }

        public const string EigeneDateien = "Eigene Dateien";

        public const String DefaultRendazoDirectory = "Rendazo Data Service GmbH";

        private static string RendazoDirectory
        {
            get
            {
                return SpecialFolders.DefaultRendazoDirectory;
            }
        }

        /// <summary>
        /// Die Standard-Datenbank-Directory ist abhängig von der 'globalen' Produktkonfiguration,
        /// ob der Bankdaten-Tresor lokal gehalten werden soll oder nicht.
        /// </summary>
        private static bool IsStickVersion
        {
            get
            {
                // Unit-test runs always count as installed, even if the stick flag is set, so
                // tests never resolve folders next to the executable.
                return ProductConfigurationManager.Instance.IsStick && !ProductConfigurationManager.Instance.IsUnitTest;
            }
        }

        /** 
         * Default-Datenbank-Directory
         * 
         * Setzt sich entweder aus dem Produktkonfigurationsverzeichnis oder den persönlichen Dateien zusammen
         * 
         **/
        public static String GetDefaultDatabaseDirectory(bool createDirectory)
        {
            if (IsStickVersion )
            {

                // On the stick the database lives in a sibling folder of the program folder.
                // GetFullPath collapses the "..", so with the program in X:\App the result is
                // X:\Datenbank.
                var dir = Path.Combine(GetProgramPath(), "..", "Datenbank");
                dir = Path.GetFullPath(dir);

                if (createDirectory)
                {
                    CreateDirectoryIfNotExists(dir);
                }

                return dir;
            }

            // A configured subfolder is appended to the personal folder. An empty setting uses the
            // personal folder itself.
            var result = !String.IsNullOrEmpty(LicenseService.ProduktConfig.DatabaseDirectory)
                ? Path.Combine(GetPersonalDirectory(false), LicenseService.ProduktConfig.DatabaseDirectory)
                : GetPersonalDirectory(false);

            if (createDirectory)
            {
                CreateDirectoryIfNotExists(result);
            }

            return result;
        }

        /// <summary>
        /// Bestimmt das Datenbank-Verzeichnis aus einer gesetzten Produktkonfiguration, 
        /// ob dort ein Datenbank Verzeichnis gesetzt ist.
        /// </summary>
        /// <returns></returns>
        public static string GetDatabaseDirectory()
        {
            return GetDatabaseDirectory(false);
        }



        /// <summary>
        /// Liefert ein Verzeichnis, dass für Datenbanken verwendet werden soll.
        /// </summary>
        /// <param name="createDirectory"></param>
        /// <returns></returns>
        public static string GetDatabaseDirectory(bool createDirectory)
        {
            // On the stick, the user's database folder setting is ignored entirely.
            if (IsStickVersion)
            {
                // Auf dem Stick werden die Datenbankordner-Angaben ignoriert
                return GetDefaultDatabaseDirectory(createDirectory);
            }

            var result = ProgrammEinstellungen.DatabaseDirectory;
            if (String.IsNullOrEmpty(result))
            {
                return GetDefaultDatabaseDirectory(createDirectory);
            }

            if (createDirectory)
            {
                CreateDirectoryIfNotExists(result);

                // If creation failed, for example because the path is on a drive that is not
                // present, the code falls back to the default folder and forces it to be created.
                // This only happens when createDirectory is set.
                if (!Directory.Exists(result))
                {
                    result = GetDefaultDatabaseDirectory(true);
                }
            }

            return result;
        }

        /// <summary>
        /// Liefert das Datentresor-Verzeichnis in welchem die Datentresordateien vom Banking-Adapter liegen.
        /// </summary>
        /// <param name="fileName">Dateinamme der Dalranex-Dateien</param>
        /// <returns></returns>
        public static string GetDatentresorDirectory(string fileName)
        {
            // A fileName without a directory part gives just "DT", which is relative to the
            // current working directory. That folder is always created.
            var result = Path.Combine(Path.GetDirectoryName(fileName) ?? String.Empty, "DT");
            CreateDirectoryIfNotExists(result);
            return result;
        }

        /// <summary>
        /// Liefert das alte 'Eigene Dateien'/'Meine Dokumente'-Verzeichnis. 
        /// </summary>
        /// <returns></returns>
        public static string GetMyDocumentsDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        /// <summary>
        /// Liefert den Dokumenteordner zu der aktullGeöffneten Datenbank(''Dateiname)+Dokumemte
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetDocumentDirectoryForDatabase(string fileName)
        {
            return GetDocumentDirectoryForDatabase(fileName, true);
        }

        /// <summary>
        /// Liefert den Dokumenteordner zu der aktullGeöffneten Datenbank(''Dateiname)+Dokumemte
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="createDirectory"></param>
        /// <returns></returns>
        public static string GetDocumentDirectoryForDatabase(string fileName, bool createDirectory)
        {
            // For "C:\Daten\Haushalt.db" this gives "C:\Daten\Haushalt.Dokumente".
            var result = Path.Combine(Path.GetDirectoryName(fileName) ?? string.Empty, Path.GetFileNameWithoutExtension(fileName) + ".Dokumente");
            if (createDirectory)
            {
                CreateDirectoryIfNotExists(result);
            }

            return result;
        }

        /// <summary>
        /// Liefert den Dokumenteordner zu der aktullGeöffneten Datenbank(''Dateiname)+Dokumemte
        /// </summary>
        /// <returns></returns>
        public static string GetDocumentDirectoryForDatabase()
        {
            return GetDocumentDirectoryForDatabase(true);
        }

        /// <summary>
        /// Liefert den Dokumenteordner zu der aktullGeöffneten Datenbank(''Dateiname)+Dokumemte
        /// </summary>
        /// <param name="createDirectory"></param>
        /// <returns></returns>
        public static string GetDocumentDirectoryForDatabase(bool createDirectory)
        {
            var fileAccess = FileAccessContainer.FileAccess;
            if (fileAccess == null)
            {
                // Without an open file access there is no database file to derive the folder from,
                // so this throws rather than return a folder relative to nothing.
                throw new InvalidOperationException("FileAccess nicht verfügbar!");
            }
            return GetDocumentDirectoryForDatabase(fileAccess.Filename, createDirectory);
        }

        /// <summary>
        /// liefert das zum aktuellen Nutzer und Programm gehörige Anwendungs-Daten-Verzeichnis
        /// </summary>
        /// <returns>Pfad zum Verzeichnis</returns>
        public static string GetLocalApplicationDataDirectory(bool doCreate)
        {
            return GetLocalApplicationDataDirectory(doCreate, false);
        }

        /// <summary>
        /// Liefert das zum aktullen Nutzer und Programm gehörige Anwendungs-Daten-Verzeichnis
        /// </summary>
        /// <param name="doCreate"></param>
        /// <param name="forceLocal">Wenn gesetzt, wird das Datenverzeichnis auch bei einer Stickversion erzwungen.</param>
        /// <returns></returns>
        public static string GetLocalApplicationDataDirectory(bool doCreate, bool forceLocal)
        {
            string folderPath;
            if (forceLocal || !IsStickVersion)
            {
                // Only the install name is appended, not a year, so the year overload below can
                // swap the product year inside this path.
                folderPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), 
                    RendazoDirectory + "\\" + LoggingManager.GetInstallProgramName());
            }
            else
            {
                folderPath = GetProgramPath();
            }

            if (doCreate)
            {
                CreateDirectoryIfNotExists(folderPath);
            }

            return folderPath;
        }

        /// <summary>
        /// Liefert das zum aktullen Nutzer und Programm gehörige Anwendungs-Daten-Verzeichnis
        /// </summary>
        /// <returns>Pfad zum Verzeichnis</returns>
        public static string GetLocalApplicationDataDirectoryForProduct(string applicationName, bool doCreate)
        {
            return GetLocalApplicationDataDirectoryForProduct(applicationName, doCreate, false);
        }

        /// <summary>
        /// Liefert das zum aktullen Nutzer und Programm gehörige Anwendungs-Daten-Verzeichnis
        /// </summary>
        /// <param name="applicationName"></param>
        /// <param name="doCreate"></param>
        /// <param name="forceLocal">Wenn gesetzt, wird das Datenverzeichnis auch bei einer Stickversion erzwungen.</param>
        /// <returns></returns>
        public static string GetLocalApplicationDataDirectoryForProduct(string applicationName, bool doCreate, bool forceLocal)
        {
            string folderPath;
            if (forceLocal || !IsStickVersion)
            {
                folderPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    RendazoDirectory + "\\" + applicationName);
            }
            else
            {
                folderPath = GetProgramPath();
            }

            if (doCreate)
            {
                CreateDirectoryIfNotExists(folderPath);
            }

            return folderPath;
        }

        /// <summary>
        /// liefert das zum aktuellen Nutzer und Programm gehörige Anwendungs-Daten-Verzeichnis
        /// </summary>
        /// <param name="year">Das Jahr, von dem das Anwendungs-Daten-Verzeichnis bestimmt werden soll. </param>
        /// <param name="doCreate">Wenn gesetzt, wird das Datenverzeichnis auch erstellt, falls es noch nicht vorhanden ist.</param>
        /// <returns>Pfad zum Verzeichnis</returns>
        public static string GetLocalApplicationDataDirectory(int year, bool doCreate)
        {
            return GetLocalApplicationDataDirectory(year, doCreate, false);
        }

        /// <summary>
        /// liefert das zum aktuellen Nutzer und Programm gehörige Anwendungs-Daten-Verzeichnis
        /// </summary>
        /// <param name="year">Das Jahr, von dem das Anwendungs-Daten-Verzeichnis bestimmt werden soll. </param>
        /// <param name="doCreate">Wenn gesetzt, wird das Datenverzeichnis auch erstellt, falls es noch nicht vorhanden ist.</param>
        /// <param name="forceLocal">Wenn gesetzt, wird das Datenverzeichnis auch bei einer Stickversion erzwungen.</param>
        /// <returns>Pfad zum Verzeichnis</returns>
        public static string GetLocalApplicationDataDirectory(int year, bool doCreate, bool forceLocal)
        {
            // The stick ignores the year, so every year shares the program folder, unless
            // forceLocal is set.
            if (IsStickVersion && !forceLocal)
            {
                return GetLocalApplicationDataDirectory(doCreate, forceLocal);
            }

            string folderPath;
            // Years before 2014 use the older pattern of name, space, year. Later years take the
            // current path and replace the current product year's digits with the requested year.
            // This assumes that year text appears in the install name. If it does not, the current
            // year's folder is returned unchanged.
            if (year < 2014)
            {
                folderPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    RendazoDirectory + "\\" + LoggingManager.GetInstallProgramName() + " " + year);
            }
            else
            {
                folderPath = GetLocalApplicationDataDirectory(false, forceLocal);
                folderPath = folderPath.Replace(LicenseService.ProduktConfig.ProductYear.ToString(CultureInfo.InvariantCulture),
                    year.ToString(CultureInfo.InvariantCulture));
            }

            if (doCreate)
            {
                CreateDirectoryIfNotExists(folderPath);
            }

            return folderPath;
        }

        /// <summary>
        /// liefert das zum aktuellen Nutzer und Programm gehörige Anwendungs-Daten-Verzeichnis
        /// für Standardanwendungsdaten (Programmupdate,...)
        /// </summary>
        /// <returns>Pfad zum Verzeichnis</returns>
        public static string GetApplicationDataDirectory(bool forceLocal)
        {
            return GetApplicationDataDirectory(forceLocal, true);
        }

        /// <summary>
        /// liefert das zum aktuellen Nutzer und Programm gehörige Anwendungs-Daten-Verzeichnis
        /// für Standardanwendungsdaten (Programmupdate,...)
        /// </summary>
        /// <returns>Pfad zum Verzeichnis</returns>
        public static string GetApplicationDataDirectory(bool forceLocal, bool create)
        {
            return GetRendazoApplicationDirectory(forceLocal, LoggingManager.GetInstallProgramName(), create);
        }

        public static string GetCommonApplicationDataDirectory(bool forceLocal, bool create)
        {
            return GetRendazoCommonApplicationDirectory(forceLocal, LoggingManager.GetInstallProgramName(), create);
        }

        /// <summary>
        /// liefert das zum aktuellen Nutzer und Programm (Rendazo...) gehörige Anwendungs-Daten-Verzeichnis
        /// für Standardanwendungsdaten (Programmupdate,...)
        /// </summary>
        /// <returns>Pfad zum Verzeichnis</returns>
        public static string GetRendazoApplicationDirectory(bool forceLocal, String appName)
        {
            return GetRendazoApplicationDirectory(forceLocal, appName, true);
        }

        /// <summary>
        /// liefert das zum aktuellen Nutzer und Programm (Rendazo...) gehörige Anwendungs-Daten-Verzeichnis
        /// für Standardanwendungsdaten (Programmupdate,...)
        /// </summary>
        /// <returns>Pfad zum Verzeichnis</returns>
        public static string GetRendazoApplicationDirectory(bool forceLocal, String appName, bool create)
        {
            // This uses the roaming ApplicationData, unlike the Local variants above, and on the
            // stick it uses the program folder.
            var applicationDataDirectoryRoot = forceLocal || !IsStickVersion
                ? Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    RendazoDirectory, appName)
                : GetProgramPath();

            if (create)
            {
                CreateDirectoryIfNotExists(applicationDataDirectoryRoot);
            }

            return applicationDataDirectoryRoot;
        }

        /// <summary>
        /// liefert die für alle Benutzer geeignete Anwendungs-Daten-Verzeichnis
        /// für Standardanwendungsdaten (Programmupdate,...)
        /// </summary>
        /// <returns>Pfad zum Verzeichnis</returns>
        public static string GetRendazoCommonApplicationDirectory(bool forceLocal, String appName, bool create)
        {
            // On the stick this also uses the program folder, so there the "common" folder is the
            // same as the per-user one.
            var applicationDataDirectoryRoot = forceLocal || !IsStickVersion
                ? Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    RendazoDirectory, appName)
                : GetProgramPath();

            if (create)
            {
                CreateDirectoryIfNotExists(applicationDataDirectoryRoot);
            }

            return applicationDataDirectoryRoot;
        }

        /// <summary>
        /// liefert das Verzeichnis, in dem die ausführende Assembly liegt
        /// </summary>
        /// <returns></returns>
        public static string GetProgramPath()
        {
            return Rendazo.Utils.Classes.Utils.GetExecutingDirectory();
        }

        /// <summary>
        /// Erstellt das Verzeichnis, falls es noch nicht vorhanden ist
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool CreateDirectoryIfNotExists(string path)
        {
            // Failures are logged and reported as false instead of thrown. Callers that ignore the
            // result go on with a path that may not exist.
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                DefaultLogging.Log(ex);
                return false;
            }
        }

        public static string GetPersonalDirectory(bool forceLocal)
        {
            // On the stick the program folder stands in for the documents folder. This also
            // changes how "Eigene Dateien" placeholders resolve in ReplaceSpecialFolders.
            if (!forceLocal && IsStickVersion)
            {
                var dir = GetProgramPath();
                CreateDirectoryIfNotExists(dir);

                return dir;
            }

            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        /// <summary>
        /// Liefert das Logging Verzeichnis
        /// </summary>
        /// <returns></returns>
        public static string GetLogDirectory()
        {
            return GetLogDirectory(true);
        }

        /// <summary>
        /// Liefert das Logging Verzeichnis
        /// </summary>
        /// <param name="create"></param>
        /// <returns></returns>
        public static string GetLogDirectory(bool create)
        {
            // The create flag is not passed on, so the logging manager alone decides whether the
            // folder is created.
            return LoggingManager.GetLogDirectory();
        }

        /// <summary>
        /// Liefert das Letstrade Log Verzeichnis
        /// </summary>
        /// <returns></returns>
        public static string GetLetsTradeLogDirectory()
        {
            return LoggingManager.GetLetsTradeLogDirectory();
        }

        /// <summary>
        /// Liefert ein Unterverzeichnis im lokalen Temp-Directory.
        /// Wenn notwendig wird das Verzeichnis erstellt.
        /// </summary>
        /// <returns></returns>
        public static string GetLocalTempDirectoryForRendazo()
        {
            return GetLocalTempDirectoryForRendazo(true);
        }

        /// <summary>
        /// Liefert ein Unterverzeichnis im lokalen Temp-Directory.
        /// </summary>
        /// <param name="create">if <c>true</c> wird das Verzeichnis erstellt.</param>
        /// <returns></returns>
        public static string GetLocalTempDirectoryForRendazo(bool create)
        {
            // Forced local, so even on the stick this lies in the system temp folder, not in the
            // program folder's Temp.
            var tempDirectory = Path.Combine(GetTempPath(true), "Rendazo");
            if (create)
            {
                CreateDirectoryIfNotExists(tempDirectory);
            }

            return tempDirectory;
        }

        /// <summary>
        /// Liefert das Temp-Directory in das Patches geladen werden müssen.
        /// (Bei der Stick-Version das Updates-Verzeichniss im Stickverzeichnis, bei der InstallVersion
        /// ein Verzeichnis mit dem Programmnamen im lokalen Temp-Directory)
        /// Wenn notwendig wird das Verzeichnis erstellt.
        /// </summary>
        /// <returns></returns>
        public static string GetTempDirectoryForPatches()
        {
            return GetTempDirectoryForPatches(true);
        }

        public static string GetTempDirectoryForPatches(bool create)
        {
            // The stick path is returned without being created, whatever the create flag says.
            if (IsStickVersion)
            {
                // auf dem Stick im Programmverzeichnis
                return Path.Combine(GetProgramPath(), "Updates");
            }
            else
            {
                // bei der InstallVersion ein Verzeichnis mit dem Programmnamen im lokalen Temp-Directory
                var tempUpdateFilesPath = Path.Combine(GetLocalTempDirectoryForRendazo(false), LoggingManager.GetInstallProgramName());
                // If creating the folder under the user's temp fails, a fixed folder on drive C is
                // tried next. Its own creation result is not checked.
                if (create && !CreateDirectoryIfNotExists(tempUpdateFilesPath))
                {
                    tempUpdateFilesPath = Path.Combine(@"C:\Temp", LoggingManager.GetInstallProgramName());
                    CreateDirectoryIfNotExists(tempUpdateFilesPath);

                }
                return tempUpdateFilesPath;
            }
        }

        /// <summary>
        /// Entfernt das Verzeichnis, wenn vorhanden.
        /// </summary>
        /// <param name="pfad"></param>
        /// <param name="withContent">Wenn gesetzt wird alles im Verzeichnis gelöscht</param>
        /// <returns></returns>
        public static bool RemoveDirectory(string pfad, bool withContent)
        {
            if (!Directory.Exists(pfad))
            {
                return true;
            }
            try
            {
                // Without withContent, a folder that still has content makes Delete throw, and the
                // method then returns false.
                Directory.Delete(pfad, withContent);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Liefert den Registry-Pfad
        /// </summary>
        /// <returns></returns>
        public static string GetRegistryPath()
        {
            return GetRegistryPath(LoggingManager.GetInstallProgramName());
        }

        /// <summary>
        /// Liefert den Registry-Pfad
        /// </summary>
        /// <param name="appName"></param>
        /// <returns></returns>
        public static string GetRegistryPath(string appName)
        {
            return String.Format(CultureInfo.InvariantCulture,"SOFTWARE\\Rendazo Data Service GmbH\\{0}", appName);
        }

        /// <summary>
        /// liefert den absolutenPfad für den eingegebenen Eintrag
        /// (Umrechnung relative Pfade)
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetAbsolutePath(string path)
        {
            // A ".\" prefix is resolved against the folder of the open database file, not against
            // the working directory.
            if (path.StartsWith(".\\", StringComparison.Ordinal))
            {
                var fileAccess = FileAccessContainer.FileAccess;
                if (fileAccess == null)
                {
                    throw new InvalidOperationException("FileAccess nicht verfügbar!");
                }
                return GetAbsolutePathToFile(path, fileAccess.Filename);
            }
            return SpecialFolders.ReplaceSpecialFolders(path, SpecialFolders.ReplaceDirection.RelativToAbsolute);
        }

        public static string GetAbsolutePathToFile(string path, string baseFile)
        {
            var result = SpecialFolders.ReplaceSpecialFolders(path, SpecialFolders.ReplaceDirection.RelativToAbsolute);
            // A path that is still relative after placeholder replacement gets the base file's
            // folder. Substring(1) keeps the backslash, so ".\x.pdf" with base "C:\D\a.db" gives
            // "C:\D\x.pdf".
            if (!Path.IsPathRooted(result) && result.StartsWith(".\\", StringComparison.Ordinal))
            {
                result = Path.GetDirectoryName(baseFile) + path.Substring(1);
            }
            if (!Path.IsPathRooted(result))
            {
                result = SpecialFolders.ReplaceSpecialFolders(result, SpecialFolders.ReplaceDirection.RelativToAbsolute);
            }

            return result;
        }

        public static string ReplaceSpecialFolders(string path)
        {
            return SpecialFolders.ReplaceSpecialFolders(path, SpecialFolders.ReplaceDirection.RelativToAbsolute);
        }

        public static string ReplaceSpecialFolders(string path, SpecialFolders.ReplaceDirection direction)
        {
            var result = path;

            string documentsPath = SpecialFolders.GetPersonalDirectory(false);
            // The prefix is matched case-insensitively and with no check for a folder boundary, so
            // "C:\Users\A\DocumentsX" would also match "C:\Users\A\Documents".
            if (direction == SpecialFolders.ReplaceDirection.AbsoluteToRelative)
            {
                // relative Pfade verwenden
                if (path.StartsWith(documentsPath, StringComparison.CurrentCultureIgnoreCase))
                {
                    result = SpecialFolders.EigeneDateien + path.Substring(documentsPath.Length);
                }

            }
            else
            {
                // absoluten Pfad erstellen
                if (path.StartsWith(SpecialFolders.EigeneDateien, StringComparison.CurrentCultureIgnoreCase))
                {
                    result = documentsPath + path.Substring(SpecialFolders.EigeneDateien.Length);
                }

            }
            return result;
        }

        /// <summary>
        /// ersetzt den Platzhalter für EigeneDateien in einem Pfad
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        static string ReplaceEigeneDateien(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return s;
            }

            // Unlike ReplaceSpecialFolders, this replaces every occurrence of the placeholder, not
            // only a leading one, and it matches case-sensitively.
            return s.Replace(SpecialFolders.EigeneDateien, SpecialFolders.GetPersonalDirectory(false));
        }

        /**
         * 
         * aktuelles Datenbank-Directory liefern
         * 
         * */
        public static String GlobalDatabaseDirectory(bool createDirectory)
        {
            // A missing appSettings key gives null, which passes through ReplaceEigeneDateien and
            // then falls back to the default folder.
            var db = SpecialFolders.ReplaceEigeneDateien(ConfigurationManager.AppSettings["DatabaseDirectory"]);

            if (String.IsNullOrEmpty(db))
            {
                db = GetDefaultDatabaseDirectory(createDirectory);
            }

            if (createDirectory)
            {
                CreateDirectoryIfNotExists(db);
            }

            return db;

        }

        public static String GlobalBackupDirectory()
        {
            string backupDir = SpecialFolders.ReplaceEigeneDateien(ConfigurationManager.AppSettings["BackupDirectory"]);

            if (String.IsNullOrEmpty(backupDir))
            {
                // This relative default is meant to be resolved later by GetAbsolutePath against
                // the open database's folder.
                backupDir = ".\\Backup";
            }

            return backupDir;
        }

        /// <summary>
        /// Administriert den Temp-Pfad.
        /// </summary>
        /// <returns></returns>
        public static string GetTempPath()
        {
            return GetTempPath("", false, false);
        }

        /// <summary>
        /// Administriert den Temp-Pfad.
        /// </summary>
        /// <param name="forceLocal">Wenn gesetzt, wird das Temp-Verzeichnis auch bei einer Stickversion erzwungen.</param>
        /// <returns></returns>
        public static string GetTempPath(bool forceLocal)
        {
            return GetTempPath("", false, forceLocal);
        }

        /// <summary>
        /// Administriert den Temp-Pfad.
        /// </summary>
        /// <param name="subFolder">Unterverzeichnis, in bzw angelegt werden soll</param>
        /// <returns></returns>
        public static string GetTempPath(string subFolder, bool createDirectory)
        {
            return GetTempPath(subFolder, createDirectory, false);
        }

        /// <summary>
        /// Administriert den Temp-Pfad.
        /// </summary>
        /// <param name="subFolder">Unterverzeichnis, in bzw angelegt werden soll</param>
        /// <param name="createDirectory">Verzeichnis anlegen</param>
        /// <param name="forceLocal">Wenn gesetzt, wird das Temp-Verzeichnis auch bei einer Stickversion erzwungen.</param>
        /// <returns></returns>
        public static string GetTempPath(string subFolder, bool createDirectory, bool forceLocal)
        {
            // Path.GetTempPath ends with a separator. Path.Combine accepts that either way.
            var tmp = forceLocal || !IsStickVersion ? Path.GetTempPath() : Path.Combine(GetProgramPath(), "Temp");

            if (!String.IsNullOrEmpty(subFolder))
            {
                tmp = Path.Combine(tmp, subFolder);
            }

            if (createDirectory)
            {
                CreateDirectoryIfNotExists(tmp);
            }


            return tmp;
        }

        public static string GetTempFileName()
        {
            return GetTempFileName(false);
        }

        public static string GetTempFileName(bool forceLocal)
        {
            // forceLocal is not used here. The file is always created in the system temp folder,
            // with zero length.
            return Path.GetTempFileName();
        }

        /// <summary>
        /// Bestimmt den Filenamen ohne Pfad aus dem angegebenenen absoluten Dateinamen.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string StripDatabaseDirFromFilename(string filename)
        {
            return StripDirFromFilename(filename, GetDatabaseDirectory());
        }

        /// <summary>
        /// Bestimmt den Filenamen ohne Pfad aus dem angegebenenen Verzeichnis
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string StripDefaultDatabaseDirFromFilename(string filename)
        {
            return StripDirFromFilename(filename, GetDefaultDatabaseDirectory(false));
        }

        /// <summary>
        /// Bestimmt den Filenamen ohne Pfad aus dem angegebenenen absoluten Dateinamen.
        /// basierend auf dem angegebenen Basisverzeichnis.
        /// Liegt die Datei nicht im Basisverzeichnis, wird der vollständige Pfad geliefert.
        /// </summary>
        /// <param name="filename">zu bereinigender Dateiname</param>
        /// <param name="baseDir"></param>
        /// <returns></returns>
        public static string StripDirFromFilename(string filename, string baseDir)
        {
            string result = Path.GetFullPath(filename);

            // baseDir is compared as given. A trailing backslash on it or a case difference only
            // affects the match, and the remaining leading backslashes are trimmed.
            if (result.StartsWith(baseDir, StringComparison.CurrentCultureIgnoreCase))
            {
                result = result.Remove(0, baseDir.Length).TrimStart('\\');
            }

            return result;
        }

        /// <summary>
        /// Holt relativen Dateinamen relativ zurm Datenbank-Directory
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string GetFilenameInDatabaseDir(string filename)
        {
            return Path.GetFullPath(Path.Combine(GetDatabaseDirectory(), filename));
        }

        /// <summary>
        /// Holt relativen Dateinamen relativ zurm Datenbank-Directory
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        internal static string GetFilenameInDefaultDatabaseDir(string filename)
        {
            return Path.GetFullPath(Path.Combine(GetDefaultDatabaseDirectory(false), filename));
        }

        public static bool IsStickDirectory(string directory)
        {
            // Only the first three characters of the program path are compared, a drive root such
            // as "E:\". So any path on the same drive counts as a stick directory. This assumes
            // the program path starts with a drive letter.
            return GetAbsolutePath(directory).StartsWith(GetProgramPath().Substring(0, 3), StringComparison.OrdinalIgnoreCase);
        }

    }
}
