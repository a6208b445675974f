/*
 * Keeps a module's grid column settings (visibility, width, order and sorting) and persists them
 * as a Base64 string in the configuration store under Module and UserDatenEintrag. Construction
 * clears the column list, lets a subclass fill it through InitColumns, links each column to this
 * owner and then reads the stored string. When nothing is stored, defaults and old per-column keys
 * are applied and saved at once in the new format. The stored data is a version, a column count,
 * one group per column keyed by ColumnId, and a hide flag. A change counter lets CheckSaveSettings
 * write only when something changed.
 */
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Configurations.Data;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.UI.Controls.Classes;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Classes.BaseClasses;
using Rendazo.Utils.Classes.StreamWriterReader;
using DevExpress.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Rendazo.DalraNex.Services.BaseClasses
{
    public class SettingsBaseV2 : NotifyPropertyChanged
    {
        /// <summary>
        /// Entry name used when the constructor gets a null or empty userdatenEintrag.
        /// </summary>
        public const string DefaultUserDatenEintrag = "GridSettings";
        private static class TagConstants
        {
            public const string Version = "Version";
            public const string Anzahl = "Anzahl";
            public const string Gruppe = "Spalten";
            public const string ColumnId = "ColumnId";
            public const string HideUnseenColumnsOnReadSettings = "HideUnseenColumnsOnReadSettings";
        }

        /// <summary>
        /// Filled by StoreSortInfo and cleared by RestoreSortInfo; null at other times.
        /// </summary>
        private Dictionary<GridSettingItemV2, ColumnSortOrder> _sortDict;
        /// <summary>
        /// Written as the version tag; Deserialize reads the hide flag only when the stored version
        /// is above 1.
        /// </summary>
        private const int ActVersion = 2;
        /// <summary>
        /// Changed reports true while this count is above zero.
        /// </summary>
        private int _propertiesChangedCount;

        public string Module { get; set; }
        public string UserDatenEintrag { get; }
        public List<GridSettingItemV2> Columns { get; }

        public bool HideUnseenColumnsOnReadSettings { get; set; }

        private void SetOwner()
        {
            foreach (var col in Columns)
            {
                col.Owner = this;
            }
        }

        public SettingsBaseV2(string module)
            : this(module, "")
        {
        }

        /// <summary>
        /// LoadSettings runs inside the base constructor, so a subclass's InitColumns override
        /// executes before that subclass's own constructor body has assigned its fields.
        /// </summary>
        public SettingsBaseV2(string module, string userdatenEintrag)
        {
            Module = module;
            Columns = new List<GridSettingItemV2>();
            UserDatenEintrag = string.IsNullOrEmpty(userdatenEintrag) ? DefaultUserDatenEintrag : userdatenEintrag;
            LoadSettings();
        }

        /// <summary>
        /// Writes an empty string to the store and applies defaults without raising Changed, so the
        /// next load takes the first-run path again.
        /// </summary>
        public void ResetSettings()
        {
            Settings = string.Empty;
            Columns.Clear();
            InitColumns();
            SetDefaultValues();
            SetOwner();
        }

        private void LoadSettings()
        {
            // Columns must exist and know their owner before ReadSettings can match stored
            // ColumnIds against them.
            Columns.Clear();
            InitColumns();
            SetOwner();
            ReadSettings();
        }

        private void SetDefaultValues()
        {
            foreach (var col in Columns)
            {
                col.IsVisible = col.DefaultIsVisible;
                col.Width = col.DefaultWidth;
                col.SortIndex = col.DefaultSortIndex;
                col.SortOrder = col.DefaultSortOrder;
            }
        }

        /// <summary>
        /// Takes sortable columns with a non-negative SortIndex and a direction, ordered by index,
        /// so indexes 2 and 0 give [index 0, index 2]; the default sort is used only when nothing
        /// is sorted and the flag is set.
        /// </summary>
        public IEnumerable<GridSettingItemV2> GetSortedColumns(bool defaulIfNotSorted)
        {
            var sortedList = new List<GridSettingItemV2>();
            sortedList.AddRange(Columns.Where(c => c.CanSort && c.SortIndex >= 0 && c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortIndex));
            if (defaulIfNotSorted && !sortedList.Any())
            {
                sortedList.AddRange(Columns.Where(c => c.CanSort && c.DefaultSortIndex >= 0 && c.DefaultSortOrder != ColumnSortOrder.None).OrderBy(c => c.DefaultSortIndex));
            }
            return sortedList;
        }

        protected virtual void InitColumns()
        {
        }

        public RendazoGridColumnSettings GetColumnSettings()
        {
            var columnSettings = new RendazoGridColumnSettings();
            foreach (var col in Columns)
            {
                columnSettings.AddSetting(col);
            }
            return columnSettings;
        }

        public void ResetSortOrder()
        {
            ResetSortOrder(false);
        }

        /// <summary>
        /// Index -1 with ColumnSortOrder.None is the unsorted state that GetSortedColumns filters
        /// out.
        /// </summary>
        public void ResetSortOrder(bool setToDefault)
        {
            foreach (var col in Columns)
            {
                col.SortIndex = setToDefault ? col.DefaultSortIndex : -1;
                col.SortOrder = setToDefault ? col.DefaultSortOrder : ColumnSortOrder.None;
            }
        }

        public void StoreSortInfo()
        {
            _sortDict = new Dictionary<GridSettingItemV2, ColumnSortOrder>();
            // Stores sorted columns in ascending SortIndex; RestoreSortInfo numbers entries 0, 1,
            // 2 in enumeration order, so stored indexes 0 and 3 can come back as 0 and 1.
            foreach (var col in Columns.Where(c => c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortIndex))
            {
                _sortDict.Add(col, col.SortOrder);
            }
        }

        public void RestoreSortInfo()
        {
            // Without a prior StoreSortInfo this is a no-op; afterwards the snapshot is discarded,
            // so each store serves one restore.
            if (_sortDict == null) { return; }
            ResetSortOrder();

            int i = 0;
            foreach (var keyValuePair in _sortDict)
            {
                keyValuePair.Key.SortOrder = keyValuePair.Value;
                keyValuePair.Key.SortIndex = i++;
            }
            _sortDict = null;
        }

        /// <summary>
        /// Reads with an empty default and writes into database scope; subclasses can override this
        /// to use another storage location.
        /// </summary>
        protected virtual string Settings
        {
            get { return Config.GetStringProperty(Module, UserDatenEintrag, string.Empty); }
            set { Config.SetProperty(Config.Scope.Database, Module, UserDatenEintrag, value); }
        }

        public void ReadSettings()
        {
            try
            {
                var settings = Settings;

                // First-run path: defaults first, then old per-column keys override them, then the
                // result is saved immediately in the new format.
                if (string.IsNullOrEmpty(settings))
                {
                    SetDefaultValues();
                    ReadOldSettings();
                    SaveSettings();
                }
                else
                {
                    Deserialize(settings);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged, and the columns keep whatever state they had reached when
                // the exception occurred.
                DefaultLogging.Log(e);
            }
            // Cleared in every case, so values applied while reading or before a failure are not
            // treated as pending edits.
            Changed = false;
        }

        public void CheckSaveSettings()
        {
            if (Changed)
            {
                SaveSettings();
            }
        }

        private void SaveSettings()
        {
            Settings = GetSettings();
          }

        /// <summary>
        /// On success the Base64 text is returned and Changed is cleared. On failure the error is
        /// logged and an empty string returned; if that is saved, the next read starts from
        /// defaults.
        /// </summary>
        public string GetSettings()
        {
            try
            {
                var settings = Convert.ToBase64String(Serialize());
                Changed = false;
                return settings;
            }
            catch (Exception e)
            {
                DefaultLogging.Log(e);
            }
            return string.Empty;
        }

        #region Serialisieren

        private byte[] Serialize(bool asXml = false)
        {
            // The writer takes over the stream, so the local is set to null inside the using to
            // keep the finally block from disposing it a second time.
            var stream = new MemoryStream();
            try
            {
                long len;
                var ms = stream;
                using (var writer = new BStreamWriter(stream, asXml, asXml))
                {
                    stream = null;//do not Dispose twice
                    Serialize(writer);
                    // The length is read inside the using, before the writer is disposed.
                    len = ms.Length;
                }

                //Can be different from new MemoryStream().GetBuffer())
                var buffer = ms.GetBuffer();
                // GetBuffer returns the whole internal buffer, which can be longer than the
                // written data, so only the first len bytes are copied.
                var data = new byte[len];
                Array.Copy(buffer, data, len);
                return data;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Order of writes: version, column count, one group per column holding its ColumnId and
        /// the column's own data, and the hide flag last; Deserialize reads in the same order.
        /// </summary>
        private void Serialize(BStreamWriter writer)
        {
            writer.Write(ActVersion, TagConstants.Version);
            writer.Write(Columns.Count, TagConstants.Anzahl);
            foreach (var col in Columns)
            {
                writer.WriteGroupStart(TagConstants.Gruppe);
                writer.Write(col.ColumnId, TagConstants.ColumnId);
                col.Serialize(writer);
                writer.WriteGroupEnd();
            }
            writer.Write(HideUnseenColumnsOnReadSettings, TagConstants.HideUnseenColumnsOnReadSettings);
        }

        #endregion
        #region Deserialisieren
        private void Deserialize(string settings)
        {
            Deserialize(Convert.FromBase64String(settings));
        }

        private void Deserialize(byte[] data)
        {
            var stream = new MemoryStream(data);
            try
            {
                using (var reader = new BStreamReader(stream))
                {
                    stream = null; //do not Dispose twice
                    Deserialize(reader);
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads fields in the order Serialize wrote them; the version is passed to each column so
        /// it can read its own data.
        /// </summary>
        private void Deserialize(BStreamReader reader)
        {
           
            var version = reader.ReadInt32(TagConstants.Version);
            var anzahl = reader.ReadInt32(TagConstants.Anzahl);

            List<GridSettingItemV2> deserializeColumns = new List<GridSettingItemV2>();
            GridSettingItemV2 col;
            while (anzahl > 0)
            {
                var columnId = reader.ReadInt32(TagConstants.ColumnId);
                // Columns are matched by ColumnId, so the stored order and the current column list
                // may differ.
                col = Columns.FirstOrDefault(c => c.ColumnId == columnId);
                if (col != null)
                {
                    col.Deserialize(reader, version);
                    deserializeColumns.Add(col);
                }
                anzahl--;
            }
            // Version 1 data has no hide flag, so it is treated as false.
            if (version > 1)
            {
                HideUnseenColumnsOnReadSettings = reader.ReadBoolean(TagConstants.HideUnseenColumnsOnReadSettings);
            }
            else
            {
                HideUnseenColumnsOnReadSettings = false;
            }
            // Columns missing from the stored data get defaults and go behind the stored ones:
            // with 5 columns and 3 stored, i starts at 4 and the two missing get DisplayIndex 4
            // and 5.
            var unseen = Columns.Except(deserializeColumns).ToList();
            var i = deserializeColumns.Count + 1;
            foreach (var unseenCol in unseen)
            {
                unseenCol.IsVisible = !HideUnseenColumnsOnReadSettings && unseenCol.DefaultIsVisible;
                unseenCol.SortOrder = ColumnSortOrder.None;
                unseenCol.SortIndex = -1;
                unseenCol.Width = unseenCol.DefaultWidth;
                unseenCol.DisplayIndex = i++;
            }
            // The flag applies to a single read; it is reset afterwards, so the next save writes
            // false.
            HideUnseenColumnsOnReadSettings = false;
        }

        #endregion

        /// <summary>
        /// Reads old per-column keys named from Header plus a suffix, falls back to the column
        /// defaults, and then removes those keys and a few other old key names.
        /// </summary>
        protected virtual void ReadOldSettings()
        {
            foreach (var col in Columns)
            {
                col.Width = Config.GetDoubleProperty(Module, col.Header + "ColumnWidthValue", col.DefaultWidth);
                col.DisplayIndex = Config.GetIntProperty(Module, col.Header + "DisplayIndex", col.DefaultDisplayIndex);
                col.IsVisible = Config.GetBoolProperty(Module, col.Header + "Visibility", col.DefaultIsVisible);
                Config.RemoveProperty(Config.Scope.Database, Module, col.Header + "ColumnWidthValue");
                Config.RemoveProperty(Config.Scope.Database, Module, col.Header + "ColumnWidth");
                Config.RemoveProperty(Config.Scope.Database, Module, col.Header + "Width");
                Config.RemoveProperty(Config.Scope.Database, Module, col.Header + "DisplayIndex");
                Config.RemoveProperty(Config.Scope.Database, Module, col.Header + "Visibility");
            }
            ReadOldSortSettings();
            // This deletes the Userdaten rows of Module whose settings are gone from the store, the
            // old keys removed above; other entries of the module stay.
            SafeRemoveUserDatenSettings();
        }

        /// <summary>
        /// Does nothing without a unit of work; on any exception it cancels pending edits and logs
        /// instead of throwing.
        /// </summary>
        private void SafeRemoveUserDatenSettings()
        {
            var unitOfWork = DataProviderContainer.DefaultUnitOfWork;
            if (unitOfWork == null)
            {
                return;
            }

            try
            {
                var userDatenRepository = unitOfWork.GetRepository<Userdaten>();
                var usDaten = userDatenRepository
                    .Where(ud => ud.Gruppe == Module)
                    .ToList();
                // A row is deleted when UserConfig has no configuration item for its group and
                // entry.
                foreach (var userdaten in usDaten.Where(ud => UserConfig.Instance.GetConfigItem(ud.Gruppe, ud.Eintrag) == null))
                {
                    userDatenRepository.Delete(userdaten);
                }
                unitOfWork.Save();
            }
            catch(Exception e)
            {
                unitOfWork.CancelEdit();
                DefaultLogging.Log(e);
            }
        }

        protected virtual void ReadOldSortSettings()
        {
        }

        public void PropertiesChanged()
        {
            Changed = true;
            return;
        }

        /// <summary>
        /// Setting true increments the counter and setting false resets it, so three
        /// PropertiesChanged calls give 3 and a single false gives 0.
        /// </summary>
        public bool Changed
        {
            get { return _propertiesChangedCount > 0; }
            set
            {
                if (value == true)
                {
                    _propertiesChangedCount++;
                }
                else
                {
                    _propertiesChangedCount = 0;
                }
            }
        }
    }
}
