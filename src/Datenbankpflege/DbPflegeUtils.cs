/*
 * Collects helpers for one database maintenance run. It builds a text log in memory, writes log
 * entries through a repository fetched on first use, and reports progress unless the arguments ask
 * for silence. It also queues per-database configuration entries and removes them together later.
 * InitProgress must come before StepProgress, because it resets the position and sets the step
 * size.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    public class DbPflegeUtils : IDisposable
    {
        #region Felder und Properties
        private readonly StringBuilder _log;
        private IEntityRepository<LogDBPflege> _repLog;
        private double _step;
        private double _stepDelta;

        public DbPflegeArgs Args { get; }
        public string LogMessage { get { return _log.ToString(); } }
        #endregion

        public void DoLog(string format, params object[] args)
        {
            // Invariant culture keeps formatted numbers in the log text independent of the
            // machine's locale.
            _log.AppendLine(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        #region Konstruktoren

        public DbPflegeUtils(DbPflegeArgs args)
        {
            Args = args;
            _log = new StringBuilder();
        }
        #endregion

        #region Methoden
        public void LogDb(int id, string text, LogDBPflegeTyp typ)
        {
            CheckRepLog();
            LogDBPflege.Log(id, text, typ, _repLog);
        }
        #endregion

        #region private
        private void CheckRepLog()
        {
            // The repository is fetched once and reused; after Dispose clears it, the next LogDb
            // fetches it again.
            if (_repLog == null)
                _repLog = Args.Data.GetRepository<LogDBPflege>();
        }

        #region Progressbar
        internal void InitProgress(string title, int steps)
        {
            if (Args.Silent) return;
            ProgressProvider.SetTitle(title);
            ProgressProvider.StartProgress(false);
            _step = 0;
            // The step size spreads 100 percent over the steps; for example, 4 steps give 25 each,
            // so four StepProgress calls reach 100.
            _stepDelta = 100f / steps;
        }
        internal void StepProgress()
        {
            if (Args.Silent) return;
            _step += _stepDelta;
            ProgressProvider.SetProgress(_step);
        }
        internal void SetProgressMessage(string message)
        {
            if (Args.Silent) return;
            ProgressProvider.SetMessage(message);
        }
        internal void EndProgress()
        {
            if (Args.Silent) return;
            ProgressProvider.EndProgress();
        }
        #endregion


        #region Reset UserDaten

        /// <summary>
        /// Module and key are stored flat in pairs: the module at an even index and its key right
        /// after it.
        /// </summary>
        private readonly List<string> _userDatenToReset = new List<string>();

        internal void ResetUserDaten(string modul, string key)
        {
            _userDatenToReset.Add(modul);
            _userDatenToReset.Add(key);
        }

        internal void ResetUserDaten()
        {
            // The loop runs while a whole pair is left, deleting the front pair's property and
            // then removing module and key from index 0.
            while (_userDatenToReset.Count > 1)
            {
                Config.RemoveProperty(Config.Scope.Database, _userDatenToReset[0], _userDatenToReset[1]);
                _userDatenToReset.RemoveAt(0);
                _userDatenToReset.RemoveAt(0);
            }
        }
        #endregion

        #endregion

        #region Dispose
        public void Dispose()
        {
            Dispose(true); 
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the repository reference is released here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _repLog = null;
            }
        }
        #endregion

    }
}
