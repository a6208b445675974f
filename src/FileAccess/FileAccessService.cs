using System;
using System.Globalization;
using System.IO;
using Rendazo.DalraNex.DatabaseAccess;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Configurations.Einstellungen;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services.FileAccess
{
    /// <summary>
    /// Opens, saves and closes the data file through the data layer (<see cref="DataProviderContainer"/>) and tells
    /// the program of it by its file events.
    /// </summary>
    public class FileAccessService : IFileAccess
    {
        private XmlDataStore _store;

        public event EventHandler<FileEventArgs> FileEvent;

        public string Filename { get; private set; }

        public bool IsOpen { get; private set; }

        /// <summary>
        /// Closes the open data file, then opens (or creates) the given one and sets up the units of work:
        /// DatenbankKonfigurieren, DatenbankLesen and AfterOpen are raised.
        /// </summary>
        public void Open(string fileName)
        {
            Close();
            Raise(FileEventReason.DatenbankKonfigurieren);
            _store = XmlDataStore.Open(fileName);
            var provider = new UnitOfWorkProvider(_store);
            DataProviderContainer.UnitOfWorkProvider = provider;
            DataProviderContainer.DefaultUnitOfWork = provider.GetUnitOfWork("Default");
            Filename = _store.FileName;
            IsOpen = true;
            Raise(FileEventReason.DatenbankLesen);
            Raise(FileEventReason.AfterOpen);
        }

        /// <summary>Writes the settings (DatenbankSchreiben), raises BeforeClose and releases the units of work.</summary>
        public void Close()
        {
            if (!IsOpen)
            {
                return;
            }
            Raise(FileEventReason.DatenbankSchreiben);
            Raise(FileEventReason.BeforeClose);
            DataProviderContainer.DefaultUnitOfWork?.Dispose();
            DataProviderContainer.DefaultUnitOfWork = null;
            DataProviderContainer.UnitOfWorkProvider = null;
            IsOpen = false;
            Filename = null;
            _store = null;
        }

        /// <summary>A backup into the backup folder of the settings (relative ".\" folders lie beside the data file).</summary>
        public IAutoBackup CreateAutoBackup()
        {
            return new AutoBackup(_store, SpecialFolders.GetAbsolutePath(ProgrammEinstellungen.BackupDirectory));
        }

        /// <summary>Each listener hears the event; one that fails is logged and the others still hear it.</summary>
        private void Raise(FileEventReason reason)
        {
            var handlers = FileEvent;
            if (handlers == null)
            {
                return;
            }
            var args = new FileEventArgs(reason);
            foreach (EventHandler<FileEventArgs> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(this, args);
                }
                catch (Exception ex)
                {
                    DefaultLogging.Log(ex);
                }
            }
        }

        private class AutoBackup : IAutoBackup
        {
            private readonly XmlDataStore _store;
            private readonly string _directory;

            public AutoBackup(XmlDataStore store, string directory)
            {
                _store = store;
                _directory = directory;
            }

            public string CopyFilename { get; private set; }

            /// <summary>Copies the committed data file to "name_yyyyMMdd_HHmmss.ext" in the backup folder.</summary>
            public void CreateCopy()
            {
                Directory.CreateDirectory(_directory);
                var name = Path.GetFileNameWithoutExtension(_store.FileName) + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
                var copy = Path.Combine(_directory, name + Path.GetExtension(_store.FileName));
                lock (_store.SyncRoot)
                {
                    File.Copy(_store.FileName, copy, true);
                }
                CopyFilename = copy;
            }

            public void Dispose()
            {
            }
        }
    }
}
