/*
 * Gives the program one place to read, write and remove user settings, and to load and save them
 * together with the most-recently-used file list. Reads go through the static typed getters, which
 * all forward to the user configuration store. Database-scope settings come in through LoadFromDB
 * and go out through Save, which needs CreateInstance to have been called first because it reaches
 * the instance through Instance. Save fills the caller's row list before the settings file and the
 * file list are written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Rendazo.DalraNex.Services.Configurations.Data;
using Rendazo.DalraNex.Services.Configurations.Einstellungen;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Configurations
{
    public class Config
    {
        /// <summary>
        /// Stays null until CreateInstance runs.
        /// </summary>
        private static Config _Instance;

        /// <summary>
        /// Throws instead of creating the object, so CreateInstance must have run in this
        /// AppDomain; the message includes the AppDomain name.
        /// </summary>
        public static Config Instance
        {
            get
            {
                if (_Instance != null)
                {
                    return _Instance;
                }
                else
                {
                    throw new Exception("Config-singleton nicht initialisiert. AppDomain:" + AppDomain.CurrentDomain.FriendlyName);
                }
            }
        }
        protected Config()
        {
        }

        /// <summary>
        /// A second call keeps the existing instance.
        /// </summary>
        public static void CreateInstance()
        {
            if (_Instance == null)
            {
                _Instance = new Config();
            }
        }

        public static void ShowIEOptions()
        {
            ShowIEOptions(4);
        }

        /// <summary>
        /// Starts rundll32 to open the Internet Options control panel; the number is appended after
        /// two commas as the tab to show, for example 4 gives "shell32.dll,Control_RunDLL
        /// inetcpl.cpl,,4".
        /// </summary>
        public static void ShowIEOptions(int activeRegister) //0 Allgemein 1 Sicherheit 2 Datenschutz 3 Inhalte 4 Verbindungen 5 Programme 6 Erweitert
        {
            Process.Start("rundll32.exe", "shell32.dll,Control_RunDLL inetcpl.cpl,," + activeRegister);
        }

        /// <summary>
        /// liefert eine Userconfigurationsvariable
        /// </summary>
        public static T GetProperty<T>(string module, string key, T defaultValue)
        {
            return UserConfig.Instance.GetProperty(module, key, defaultValue);
        }

        /// <summary>
        /// liefert eine Boolsche Userconfigurationsvariable
        /// </summary>
        public static bool GetBoolProperty(string module, string key, bool defaultValue)
        {
            return GetProperty(module, key, defaultValue);
        }

        /// <summary>
        /// liefert eine Ganzzahlige Userconfigurationsvariable
        /// </summary>
        public static int GetIntProperty(string module, string key, int defaultValue)
        {
            return GetProperty(module, key, defaultValue);
        }

        /// <summary>
        /// liefert eine String Userconfigurationsvariable
        /// </summary>
        public static string GetStringProperty(string module, string key, string defaultValue)
        {
            return GetProperty(module, key, defaultValue);
        }

        /// <summary>
        /// liefert eine DateTime Userconfigurationsvariable
        /// </summary>
        public static DateTime GetDateTimeProperty(string module, string key, DateTime defaultValue)
        {
            return GetProperty(module, key, defaultValue);
        }

        /// <summary>
        /// liefert eine Double Userconfigurationsvariable
        /// </summary>
        public static double GetDoubleProperty(string module, string key, double defaultValue)
        {
            return GetProperty(module, key, defaultValue);
        }

        /// <summary>
        /// hier kann man eine Config-Variable setzen
        /// </summary>
        public static void SetProperty(Scope scope, string module, string key, object value)
        {
            UserConfig.Instance.SetProperty(scope, module, key, value);
        }

        /// <summary>
        /// hier kann man eine Config-Variable entfernen
        /// </summary>
        public static void RemoveProperty(Scope scope, string module, string key)
        {
            UserConfig.Instance.RemoveProperty(scope, module, key);
        }

        /// <summary>
        /// Clears the database-scope items first, so settings from an earlier database do not stay
        /// once a new one is read. Each row then becomes a Database-scope setting, with Gruppe as
        /// the module, Eintrag as the key and Wert as the value.
        /// </summary>
        public void LoadFromDB(IEnumerable<Userdaten> data)
        {
            UserConfig.Instance.DeleteDBItems();
            foreach (Userdaten userdat in data)
            {
                UserConfig.Instance.SetProperty(Scope.Database, userdat.Gruppe, userdat.Eintrag, userdat.Wert);
            }
        }
        public static void Load(string xmlFile)
        {
            UserConfig.Instance.Load(xmlFile);
            // The file list sits in the directory returned by GetLocalApplicationDataDirectory,
            // named after the settings file with ".Files" before the extension, for example
            // "User.xml" gives "User.Files.xml".
            string mruFile = Path.Combine(SpecialFolders.GetLocalApplicationDataDirectory(true), Path.GetFileNameWithoutExtension(xmlFile) + ".Files" + Path.GetExtension(xmlFile));
            MRUList.Instance.Load(mruFile);
        }

        /// <summary>
        /// The row list is filled before the settings file and the file list are saved; the caller
        /// then writes the rows to the database.
        /// </summary>
        public static void Save(ref IList<Userdaten> data)
        {
            Instance.SaveToDB(ref data);
            UserConfig.Instance.Save();
            MRUList.Instance.Save();
        }

        private void SaveToDB(ref IList<Userdaten> data)
        {
            try
            {
                // Only Database-scope items are passed the list; Machine and LocalDir items are
                // left to UserConfig.Save.
                foreach (ConfigItem item in UserConfig.Instance.Items.Where(delegate(Data.ConfigItem item) { return item.Scope == Scope.Database; }))
                {
                    item.SaveToDatabase(ref data);
                }
            }
            catch (Exception)
            {
            }
        }
        public enum Scope
        {
            Machine,
            Database,
            LocalDir
        }

        public static ProgrammEinstellungen ProgrammEinstellungen => Einstellungen.ProgrammEinstellungen.Instance;
    }
}
