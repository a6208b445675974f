/*
 * Keeps the application's settings as one in-memory list of ConfigItem objects behind a
 * process-wide singleton. CreateInstance must run before Instance is used. It loads AppConfig.xml
 * from the machine application-data folder and, when IsStick is set, a second file from the local
 * folder. Callers read and change settings through GetProperty, SetProperty and RemoveProperty.
 * Save writes the file-scoped items back, splitting them by scope between the two folders.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
#pragma warning disable 0618

namespace Rendazo.DalraNex.Services.Configurations.Data
{
   public class UserConfig
   {
      private readonly Collection<ConfigItem> _items;
      private string _configFilename;
      private static UserConfig _instance;

      protected UserConfig()
      {
         _items = new Collection<ConfigItem>();

         // die Datei gehört dieser Version und wird sonst überschrieben
         _configFilename = "AppConfig.xml";
      }

      /// <summary>
      /// Throws instead of creating the instance lazily, so any access before CreateInstance fails,
      /// with the AppDomain name in the message.
      /// </summary>
      public static UserConfig Instance => _instance ??
                                           throw new InvalidOperationException("UserConfig-singleton nicht initialisiert. AppDomain:" + AppDomain.CurrentDomain.FriendlyName);

      public static void CreateInstance()
      {
         // Later calls do nothing, so the files are read only once per AppDomain. SetInstance lets
         // derived classes install their own instance.
         if (_instance == null)
         {
            _instance = new UserConfig();
            _instance.Load(_instance._configFilename);
         }
      }

      protected static void SetInstance(UserConfig userConfig) => _instance = userConfig;

      public Collection<ConfigItem> Items => _items;

      /// <summary>
      /// Database items removed since the data file was read; their rows are deleted when the settings are written.
      /// </summary>
      public Collection<ConfigItem> RemovedDBItems { get; } = new Collection<ConfigItem>();

      public void DeleteDBItems()
      {
         RemovedDBItems.Clear();
         // Runs backwards so that RemoveAt does not shift items that are still to be checked.
         // Clearing RemovedDBItems first also drops pending row deletions.
         for (int i = _items.Count - 1; i >= 0; i--)
         {
            if (_items[i].Scope == Config.Scope.Database)
            {
               _items.RemoveAt(i);
            }
         }
      }

      /// <summary>
      /// Linear search with exact, case-sensitive matching that returns the first hit. When both
      /// files define the same Module and Key, the entry from the machine file, which is loaded
      /// first, wins.
      /// </summary>
      public ConfigItem GetConfigItem(string Module, string Key)
      {
         foreach (ConfigItem item in _items)
         {
            if (item.Module == Module && item.Key == Key)
            {
               return item;
            }
         }
         return null;
      }

      /// <summary>
      /// Removes the first item that matches the module and key. A Database item is also recorded
      /// in RemovedDBItems.
      /// </summary>
      public void RemoveProperty(Config.Scope scope, string module, string key)
      {
         ConfigItem item = GetConfigItem(module, key);
         if (item != null)
         {
            Items.Remove(item);
            if (item.Scope == Config.Scope.Database)
            {
               RemovedDBItems.Add(item);
            }
         }
      }

      public void SetProperty(Config.Scope scope, string module, string key, object value)
      {
         ConfigItem item = GetConfigItem(module, key);
         if (item != null)
         {
            item.Value = value;
            // A Database item keeps its scope, so it never moves into a settings file. Other items
            // take the scope given.
            if (item.Scope != Config.Scope.Database)
            {
               item.Scope = scope;
            }
         }
         else
         {
            item = new ConfigItem(scope, module, key, value);
            Items.Add(item);
         }
      }

      public object GetProperty(string module, string key)
      {
         ConfigItem item = GetConfigItem(module, key);
         return item == null ? null : item.Value;
      }

      /// <summary>
      /// Returns a stored T directly and converts a stored string with Convert.ChangeType, for
      /// example "5" to 5 for int. It returns defaultValue otherwise, including when the item is
      /// missing or the conversion throws, as with "abc" for int.
      /// </summary>
      public T GetProperty<T>(string module, string key, T defaultValue)
      {
         try
         {
            object value = GetProperty(module, key);
            if (value != null)
            {
               if (value is T t)
               {
                  return t;
               }
               else if (value is string)
               {
                  return (T)Convert.ChangeType(value, typeof(T));
               }
               return defaultValue;
            }
            return defaultValue;
         }
         catch (Exception)
         {
            //Das logging macht Probleme
            return defaultValue;
         }
      }

      internal void Load(string xmlFile)
      {
         _configFilename = xmlFile;
         _items.Clear();
         // Both reads append to the cleared list, so with IsStick there can be two items for one
         // Module and Key.
         InternalLoad(Path.Combine(SpecialFolders.GetLocalApplicationDataDirectory(true), xmlFile)); // Lade Maschine
         if (LicenseAccess.ProductConfigurationManager.Instance.IsStick)
         {
            InternalLoad(Path.Combine(SpecialFolders.GetLocalApplicationDataDirectory(true, true), xmlFile)); //Lade lokales Verzeichnis
         }
      }

      private void InternalLoad(string xmlFileName)
      {
         if (!File.Exists(xmlFileName))
         {
            return;
         }

         // Any read or parse error is swallowed, and the items added before the failure are kept.
         try
         {
            XmlDocument xmlDoc = new();
            xmlDoc.Load(xmlFileName);

            XmlNode node = xmlDoc.DocumentElement; // Element Root
            if (node == null)
            {
               return;
            }
            // Only direct children of the root are examined. Elements not named ConfigItem and
            // Database-scoped items are skipped.
            if (node.HasChildNodes)
            {
               node = node.FirstChild;
            }

            while (node != null)
            {
               XmlElement el = node as XmlElement;
               if (el != null)
               {
                  if (el.Name == "ConfigItem")
                  {
                     ConfigItem item = ConfigItem.CreateFromElement(el);
                     if (item != null)
                     {
                        _items.Add(item);
                     }
                  }
               }
               node = node.NextSibling;
            }
         }
         catch (Exception)
         {
         }
      }

      internal void Save()
      {
         try
         {
            string machine = Path.Combine(SpecialFolders.GetLocalApplicationDataDirectory(true), _configFilename);

            // With IsStick, Machine items and LocalDir items go to their own folders. Otherwise
            // both go into the machine file. Items of any other scope, such as Database, are never
            // written here.
            if (LicenseAccess.ProductConfigurationManager.Instance.IsStick)
            {
               // Niemals in ProgramFolder schreiben. Nur wenn lokale Files verwendet werden
               var machineItems = _items.Where(item => item.Scope == Config.Scope.Machine).ToList();
               InternalSave(machineItems, machine);

               string localDir = Path.Combine(SpecialFolders.GetLocalApplicationDataDirectory(true, true), _configFilename);
               var localItems = _items.Where(item => item.Scope == Config.Scope.LocalDir).ToList();
               InternalSave(localItems, localDir);
            }
            else
            {
               // UserConfig machen wir nie - nur bei +1
               var localItems = _items.Where(item => item.Scope == Config.Scope.Machine || item.Scope == Config.Scope.LocalDir).ToList();
               InternalSave(localItems, machine);
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Builds a fresh document with a UserConfig root and one ConfigItem element per item, so the
      /// file holds only the items passed in. Errors are logged, not thrown.
      /// </summary>
      private void InternalSave(System.Collections.Generic.IEnumerable<ConfigItem> items, string xmlFile)
      {
         XmlDocument xmlDoc = new();
         XmlElement root = xmlDoc.CreateElement("UserConfig");
         xmlDoc.AppendChild(root);
         try
         {
            foreach (ConfigItem item in items)
            {
               item.SaveToXmlDocument(root);
            }
            // The document is written beside the old file and then put in its place, so an item
            // that cannot be written or a failed write keeps the previous settings.
            string tempFile = Path.ChangeExtension(xmlFile, ".tmp");
            xmlDoc.Save(tempFile);
            // The temporary file uses the target name with a .tmp extension, for example
            // AppConfig.tmp. File.Replace needs an existing target, so a first save moves the file
            // instead.
            if (File.Exists(xmlFile))
            {
               File.Replace(tempFile, xmlFile, null);
            }
            else
            {
               File.Move(tempFile, xmlFile);
            }
         }
         catch (Exception exc)
         {
            Utils.Classes.DefaultLogging.Log(exc);
         }
      }
   }
}
