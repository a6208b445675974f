/*
 * Carries the state shared by all steps of one maintenance pass. It holds the silent flag, a
 * DbPflegeUtils that is handed this instance, the DbPflegeData wrapping the pass's unit of work,
 * and a backup file name that starts empty. Run increments the counters for successful, failed and
 * throwing steps. Disposing releases Data, and through it the unit of work, before Utils.
 */
#region using...

using Rendazo.DalraNex.Services.PocoEntities;
using System;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;


#endregion

namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    public class DbPflegeArgs : IDisposable
    {
        #region public members & properties...

        public bool Silent { get; private set; }

        public DbPflegeUtils Utils { get; private set; }

        public DbPflegeData Data { get; private set; }

        public string BackupFileName { get; set; }

        public int ExecuteOk { get; set; }

        public int ExecuteNOk { get; set; }

        public int ExecuteExcept { get; set; }

        #endregion

        #region constructor...

        public DbPflegeArgs(bool silent, IUnitOfWork unitOfWork)
        {
            Silent = silent;
            Utils = new DbPflegeUtils(this);
            Data = new DbPflegeData(unitOfWork);
            BackupFileName = "";

            ExecuteOk = 0;
            ExecuteNOk = 0;
            ExecuteExcept = 0;
        }

        #endregion

        #region dispose members...

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each member is set to null after disposal, so a second Dispose call skips it.
                if (Data != null)
                {
                    Data.Dispose();
                    Data = null;
                }

                if (Utils != null)
                {
                    Utils.Dispose();
                    Utils = null;
                }
            }
        }

        #endregion
    }
}
