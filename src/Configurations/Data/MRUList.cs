/*
 * Keeps an ordered list of opened database files, whose last entry is the current file, plus a
 * recent-files list built from the earlier entries, and stores the first list as a small XML file.
 * Load or Import reads that XML and replays each entry through Add, and the _loading flag stops
 * Add from rewriting the file during the read. After loading, Add and Remove update both lists and
 * save at once to the path remembered by Load. Entries in the recent-files list have every
 * underscore doubled, so comparisons against it go through AddDoubleUnderscore.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace Rendazo.DalraNex.Services.Configurations.Data
{
    public class MRUList
    {
        private static MRUList _instance;
        /// <summary>
        /// Set only while Load or Import is running; Save returns without writing while it is true.
        /// </summary>
        private bool _loading;

        /// <summary>
        /// Path of the XML list; set only by a full Load, and Add and Remove throw while it is
        /// still null.
        /// </summary>
        private string Filename { get; set; }
        /// <summary>
        /// Every known file, oldest first; the last entry counts as the current file.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> Files { get; private set; }
        public System.Collections.ObjectModel.ObservableCollection<string> MruFiles { get; private set; }

        private MRUList()
        {
            Files = new ObservableCollection<string>();
            MruFiles = new ObservableCollection<string>();
        }


        public static MRUList Instance
        {
            // Created on first access and shared afterwards.
            get {if(_instance==null){_instance = new MRUList();} return _instance; }
        }

        public string LastFile
        {
            get
            {
                if (Files.Count > 0)
                    return Files[Files.Count - 1];
                return "";
            }
        }

        /// <summary>
        /// Hinzufügen den Datei
        /// </summary>
        /// <param name="filename">Name der Datenbank-Datei</param>
        public void Add(string filename)
        {
            // The check is on the list path set by Load, not on the argument, so Add fails until
            // Load has run.
            if (Filename == null)
                throw new Utils.Classes.ValueNullException(nameof(filename));
            // Slashes become backslashes on both sides so the two spellings of one path compare
            // equal.
            string lastFile = LastFile.Replace('/', '\\');
            filename = filename.Replace('/', '\\');

            // Switching to a different file moves the previous current file to the end of the
            // recent-files list; re-adding the current file leaves that list unchanged.
            if (!string.IsNullOrEmpty(lastFile) && string.Compare(lastFile, filename, StringComparison.OrdinalIgnoreCase) != 0)
            {
                MruRemove(lastFile);
                MruAdd(lastFile);
            }

            // Removing the path from both lists first keeps it at most once and moves it to the
            // end of Files, e.g. Files [a, b] plus a gives [b, a].
            MruRemove(filename);
            FilesRemove(filename);

            this.Files.Add(filename);
            this.Save();
        }

        public void Remove(string filename)
        {
            if (Filename == null)
                throw new Utils.Classes.ValueNullException(nameof(filename));

            filename = filename.Replace('/', '\\');
            MruRemove(filename);
            FilesRemove(filename);

            this.Save();
        }

        /// <summary>
        /// Drops only the extension and returns the rest of the path with backslashes, e.g.
        /// "C:/data/kunden.db" gives "C:\data\kunden" on Windows; a bare name gives just the name
        /// without extension.
        /// </summary>
        private string GetFullFilenameWithoutExtension(string filename)
        {
            if (filename == null)
                return null;

            string path = Path.GetDirectoryName(filename);
            string filenameWithoutExtension = Path.GetFileNameWithoutExtension(filename);

            if (string.IsNullOrEmpty(path))
                return filenameWithoutExtension;

            return Path.Combine(path, filenameWithoutExtension).Replace('/', '\\');
        }

        private void Remove(IList<string> list, string filename)
        {
            try
            {
                if (filename == null)
                    return;

                // Matching ignores case and extension, so "Kunden.db" also matches "kunden.bak".
                string filenameWithoutExtension = GetFullFilenameWithoutExtension(filename);

                foreach (var s in list)
                {
                    if (s != null && string.Compare(GetFullFilenameWithoutExtension(s), filenameWithoutExtension, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Only the first match is removed, and the break stops enumerating the
                        // collection right after it changes.
                        list.Remove(s);
                        break;
                    }
                }
            }
            catch (Exception)
            {
                //No MessageBox
            }
        }

        private void FilesRemove(string filename)
        {
            Remove(Files, filename);
        }

        private void MruRemove(string filename)
        {
            // The recent-files list holds doubled underscores, so the name is converted before
            // comparing.
            Remove(MruFiles, AddDoubleUnderscore(filename));
        }

        private void MruAdd(string filename)
        {
            MruFiles.Add(AddDoubleUnderscore(filename));
        }

        public void Load(string filename)
        {
            try
            {
                // Set before reading so each Add during the read skips Save; the finally clears it
                // even when reading throws, and the outer catch then swallows the error.
                _loading = true;
                try
                {
                    LoadInternal(filename);
                }
                finally
                {
                    _loading = false;
                }
            }
            catch (Exception)
            {
                //No MessageBox
            }
        }


        public void Import(string filename)
        {
            try
            {
                _loading = true;
                try
                {
                    // Keeps the current lists and list path, so imported entries are appended;
                    // without an earlier Load the path is null, the first Add throws, and the
                    // error is swallowed here.
                    LoadInternal(filename, clearFiles: false);
                }
                finally
                {
                    _loading = false;
                }
            }
            catch (Exception)
            {
                //No MessageBox
            }
        }



        private void LoadInternal(string filename, bool clearFiles = true)
        {
            // Only a full load resets both lists and remembers this path as the save target.
            if(clearFiles)
            {
                Files.Clear();
                MruFiles.Clear();
                Filename = filename;
            }

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(filename);

            // Each File element with a Name attribute is replayed through Add in document order,
            // so the last one becomes the current file and earlier distinct ones end up in the
            // recent-files list.
            foreach (object node in xmlDocument.GetElementsByTagName("File"))
            {
                XmlElement xmlElement = node as XmlElement;
                if (xmlElement != null && xmlElement.Attributes["Name"] != null)
                {
                    string fn = xmlElement.Attributes["Name"].Value;

                    // Relative names are resolved against the default database directory, the
                    // counterpart of Save, which may write names without it.
                    if (!Path.IsPathRooted(fn))
                    {
                        fn = SpecialFolders.GetFilenameInDefaultDatabaseDir(fn);
                    }
                    Add(fn);
                }
            }
        }

        public void Save()
        {
            Save(Filename);
        }

        public void Save(string xmlFile)
        {
            // Skipped during Load or Import, so replaying entries does not overwrite the file
            // being read.
            if (_loading)
                return;

            try
            {
                // When true, names are written with the default database directory stripped, which
                // LoadInternal restores for unrooted names.
                bool isCarryOn = Rendazo.DalraNex.Services.LicenseAccess.ProductConfigurationManager.Instance.IsStick;

                XmlDocument xmlDocument = new XmlDocument();
                XmlElement root = xmlDocument.CreateElement("UserConfig");
                xmlDocument.AppendChild(root);
                try
                {
                    foreach (string filename in Files)
                    {
                        XmlElement fileElement = xmlDocument.CreateElement("File");
                        XmlAttribute nameAttribute = xmlDocument.CreateAttribute("Name");
                        nameAttribute.Value = isCarryOn ? SpecialFolders.StripDefaultDatabaseDirFromFilename(filename) : filename;

                        fileElement.Attributes.Append(nameAttribute);
                        root.AppendChild(fileElement);
                    }
                }
                finally
                {
                    // Creates the missing folder of the list file before writing.
                    var directoryName = Path.GetDirectoryName(xmlFile);
                    if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }
                    // Written beside the old list and then put in its place, so a failed write
                    // keeps the previous list.
                    string tempFile = Path.ChangeExtension(xmlFile, ".tmp");
                    xmlDocument.Save(tempFile);
                    if (File.Exists(xmlFile))
                    {
                        // Passing null as the backup name keeps no copy of the replaced list.
                        File.Replace(tempFile, xmlFile, null);
                    }
                    else
                    {
                        File.Move(tempFile, xmlFile);
                    }
                }
            }
            catch (Exception)
            {
                //No MessageBox
            }
        }

        public static string AddDoubleUnderscore(string filename)
        {
            // Every single underscore is doubled, e.g. "my_db" becomes "my__db".
            Regex regEx = new Regex(Regex.Escape("_"));

            return regEx.Replace(filename, "__");
        }

        public static string RemoveDoubleUnderscore(string mruFilename)
        {
            Regex regEx = new Regex(Regex.Escape("__"));
            // Pairs are collapsed left to right, so "my__db" returns to "my_db".
            return regEx.Replace(mruFilename, "_");
        }
    }
}
