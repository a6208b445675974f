/*
 * Wraps the maintenance unit of work for the steps: repository and data access, the change check,
 * save and cancel all pass straight through to it. CheckPreload runs a preload action supplied by
 * the caller at most once per table name for the lifetime of the instance, and tracks those names
 * in _preloaded. The instance owns the unit of work and disposes it when it is disposed itself.
 */
#region using...

using System;
using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;


#endregion

namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    public class DbPflegeData : IDisposable
    {
        public IUnitOfWork UnitOfWork { get; private set; }

        #region private members...

        private readonly List<string> _preloaded = new List<string>();

        #endregion

        #region constructor...

        public DbPflegeData(IUnitOfWork unitOfWork)
        {
            UnitOfWork = unitOfWork;
        }

        #endregion

        #region public methods...

        /// <summary>
        /// The table name of T's repository is the key, so a later call for any type mapped to the
        /// same table skips its preload. The action runs before the name is recorded, so if it
        /// throws, the next call tries again.
        /// </summary>
        public void CheckPreload<T>(Action<IUnitOfWork> preload)
            where T : PocoBase
        {
            var repositoryT = GetRepository<T>();
            if (!_preloaded.Contains(repositoryT.TableName))
            {
                preload.Invoke(UnitOfWork);
                _preloaded.Add(repositoryT.TableName);
            }
        }

        public IEnumerable<T> GetData<T>()
            where T : PocoBase
        {
            return GetRepository<T>().GetAll();
        }

        public IEntityRepository<T> GetRepository<T>()
            where T : PocoBase
        {
            return UnitOfWork.GetRepository<T>();
        }

        public bool Changed()
        {
            return UnitOfWork.Changed();
        }

        public int Save()
        {
            return UnitOfWork.Save();
        }

        public void CancelEdit()
        {
            UnitOfWork.CancelEdit();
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
                // The unit of work is disposed, and the property cleared, only if it is not
                // already disposed.
                if (!UnitOfWork.Disposed)
                {
                    UnitOfWork.Dispose();
                    UnitOfWork = null;
                }

                _preloaded.Clear();
            }
        }

        #endregion
    }
}
