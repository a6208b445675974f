/*
 * Connects the settings store to database file events so that user settings are read from and
 * written back to the Userdaten table. On a read event, rows are fetched with retries, duplicates
 * of a group and key pair are deleted so only the highest ID remains, and the rest is loaded into
 * Config. On a write event, settings are collected through Config.Save on the UI dispatcher thread
 * and merged into the table by group and key, including deletion of removed settings. The handler
 * is attached at most once per instance.
 */
using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Configurations.Data;
using Rendazo.DalraNex.Services.FileAccess;
using Rendazo.DalraNex.Services.FileAccess.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System;
using System.Threading;

namespace Rendazo.DalraNex.Services.Configurations
{
    public class Configuration
    {
        private static Configuration _instance;
        private bool _fileAccessEventSet;

        /// <summary>
        /// Created on first read; if creation fails, null is returned and the next read tries
        /// again.
        /// </summary>
        public static Configuration Instance
        {
            get
            {
                if (_instance == null)
                    _instance = CreateFeatureConfiguration();
                return _instance;
            }
            set { _instance = value; }
        }

        public void UpdateFileAccessEvent()
        {
            // Keeps the handler from being attached twice, which would run each load and save
            // twice per event.
            if (_fileAccessEventSet)
            {
                return;
            }
            IFileAccess fileAccess = FileAccessContainer.FileAccess;
            // With no file access yet, the flag stays false so a later call can still attach the
            // handler.
            if (fileAccess != null)
            {
                fileAccess.FileEvent += fa_FileEvent;
                _fileAccessEventSet = true;
            }
        }

        private static Configuration CreateFeatureConfiguration()
        {
            try
            {
                var result = new Configuration();
                result.UpdateFileAccessEvent();
                return result;
            }
            catch (Exception ex)
            {
                DefaultLogging.Log(ex);
                return null;
            }
        }

        private static void DoSaveConfig()
        {
            try
            {
                IList<Userdaten> userdaten = new List<Userdaten>();
                Config.Save(ref userdaten);
                var unitOfWorkProvider = DataProviderContainer.UnitOfWorkProvider;
                if (unitOfWorkProvider != null)
                {
                    // Each save gets its own unit of work with a fresh name from a new GUID.
                    using (var unitOfWork = unitOfWorkProvider.GetUnitOfWork("Configuration_" + Guid.NewGuid().ToString(), NotificationMethod.None))
                    {
                        var userDatenRepository = unitOfWork.GetRepository<Userdaten>();
                        // Existing rows are matched on Gruppe and Eintrag; a match only gets its
                        // Wert updated, anything else is added as a new row.
                        var udList = userDatenRepository.GetAll().ToList();
                        foreach (var ud in userdaten)
                        {
                            var existing = udList.FirstOrDefault(u => u.Gruppe == ud.Gruppe && u.Eintrag == ud.Eintrag);
                            if (existing == null)
                            {
                                userDatenRepository.Add(ud);
                            }
                            else
                            {
                                existing.Wert = ud.Wert;
                            }
                        }
                        // Rows of removed settings are deleted, unless the setting was set again.
                        foreach (var removed in UserConfig.Instance.RemovedDBItems.Where(r => !userdaten.Any(ud => ud.Gruppe == r.Module && ud.Eintrag == r.Key)))
                        {
                            foreach (var row in udList.Where(u => u.Gruppe == removed.Module && u.Eintrag == removed.Key))
                            {
                                userDatenRepository.Delete(row);
                            }
                        }
                        // RemovedDBItems is cleared only after the save succeeds, so a failed save
                        // keeps them for the next attempt.
                        unitOfWork.Save();
                        UserConfig.Instance.RemovedDBItems.Clear();
                    }
                }

            }
            catch (System.Exception ex)
            {
                DefaultLogging.Log(ex);
                // The exception is logged and then thrown again to the caller or the dispatcher.
                throw;
            }
        }

        private static void CheckForDoubletten(ref List<Userdaten> userdaten, IEntityRepository<Userdaten> userDatenRepository, IUnitOfWork unitOfWork)
        {
            // Sorting a copy by group, entry and ID places duplicates next to each other in
            // ascending ID order, and lets the loop remove items from the original list safely.
            var data = userdaten.OrderBy(ud => ud, new UserDatenComparer()).ToList();
            Userdaten lastOne = null;
            bool deleted = false;
            foreach (var ud_compare in data)
            {
                // Each row that has a later row with the same key is deleted, so the one with the
                // highest ID survives; for IDs 3, 5 and 7 under the same key, 3 and 5 are deleted
                // and 7 is kept.
                if (lastOne != null && lastOne.Eintrag == ud_compare.Eintrag && lastOne.Gruppe == ud_compare.Gruppe)
                {
                    userdaten.Remove(lastOne);
                    userDatenRepository.Delete(lastOne);
                    deleted = true;
                }
                lastOne = ud_compare;
            }
            // Saves only when something was deleted.
            if (deleted)
            {
                unitOfWork.Save();
            }
        }

        private void fa_FileEvent(object sender, FileEventArgs e)
        {
            if (e.Reason == FileEventReason.DatenbankLesen)
            {
                var unitOfWork = GetUnitOfWork();
                var userDatenRepository = unitOfWork.GetRepository<Userdaten>();
                var userdatenList = userDatenRepository.GetAll().ToList();
                CheckForDoubletten(ref userdatenList, userDatenRepository, unitOfWork);
                // Throws when Config.CreateInstance has not been called.
                Config.Instance.LoadFromDB(userdatenList);
            }
            if (e.Reason == FileEventReason.DatenbankSchreiben)
            {
                var uiDispatcher = Application.Current.Dispatcher;
                // DoSaveConfig runs on the UI thread: it runs directly when already there,
                // otherwise it is queued with BeginInvoke and the handler returns before the save
                // ends.
                if (uiDispatcher.CheckAccess())
                {
                    DoSaveConfig();
                }
                else
                {
                    uiDispatcher.BeginInvoke(new Action(DoSaveConfig));
                }
            }
            if (e.Reason == FileEventReason.DatenbankKonfigurieren)
            {
                // A reconfigured database drops all database-scope settings until the next read.
                UserConfig.Instance.DeleteDBItems();
            }
        }

        /// <summary>
        /// Tries DefaultUnitOfWork up to ten times with no pause and returns the first one
        /// obtained; after ten failures it logs the count and thread ID, then throws the last
        /// exception.
        /// </summary>
        private IUnitOfWork GetUnitOfWork()
        {
            var loop = 0;
            Exception exception = null;
            while (loop < 10)
            {
                try
                {
                    return DataProviderContainer.DefaultUnitOfWork;
                }
                catch (Exception ex)
                {
                    exception = ex;
                    loop++;
                }
            }
            var threadId = Thread.CurrentThread.ManagedThreadId;
            DefaultLogging.LogExceptionMessage($"Die folgende Exception trat in Configuration->LoadConfig->GetUnitOfWork() {loop} mal auf; ThreadId {threadId}.");
            DefaultLogging.Log(exception);
            throw exception ?? new Exception($"unbekannte Exception beim Zugriff auf DefaultUnitOfWork in Configuration->LoadConfig->GetUnitOfWork()");
        }
    }

    /// <summary>
    /// Orders rows by Gruppe, then Eintrag, both ordinal, then by ascending UserdatenID, as
    /// CheckForDoubletten needs.
    /// </summary>
    internal class UserDatenComparer : IComparer<Userdaten>
    {
        public int Compare(Userdaten x, Userdaten y)
        {
            var result = string.Compare(x.Gruppe, y.Gruppe, StringComparison.Ordinal);
            if (result != 0)
            {
                return result;
            }
            result = string.Compare(x.Eintrag, y.Eintrag, StringComparison.Ordinal);
            if (result != 0)
            {
                return result;
            }
            return x.UserdatenID - y.UserdatenID;
        }
    }
}
