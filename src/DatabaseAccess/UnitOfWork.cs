/*
 * Opens units of work on one shared XmlDataStore; each registers with the store and creates one
 * repository per entity type on first request. Save commits every changed repository into the
 * store under its lock and writes the file once. It then lets each of those repositories accept
 * the commit and raise events, and finally has every other registered unit refresh its loaded
 * repositories. Dispose unregisters a unit so later saves no longer reach it, and ActiveEntities
 * wraps one repository of a unit and passes its events on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.DatabaseAccess
{
    /// <summary>Opens independent units of work on one data file.</summary>
    public class UnitOfWorkProvider : IUnitOfWorkProvider
    {
        public UnitOfWorkProvider(XmlDataStore store)
        {
            Store = store;
        }

        public XmlDataStore Store { get; }

        /// <summary>
        /// Each call returns a new, independent unit registered with the store; two units never
        /// share entity objects.
        /// </summary>
        public IUnitOfWork GetUnitOfWork(string name, NotificationMethod method = NotificationMethod.WPF)
        {
            return new UnitOfWork(Store, name, method);
        }
    }

    /// <summary>
    /// Own copies of the rows it loaded, with tracked adds, changes and deletes; one repository per type.
    /// After a save the other open units of work take over the saved rows and are told, unless one of the
    /// two was opened with <see cref="NotificationMethod.None"/>.
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// Only types requested so far have a repository; others count neither for changes, saves
        /// nor refreshes.
        /// </summary>
        private readonly Dictionary<Type, IEntityRepositoryInternal> _repositories = new Dictionary<Type, IEntityRepositoryInternal>();

        public UnitOfWork(XmlDataStore store, string name, NotificationMethod method)
        {
            Store = store;
            Name = name;
            Method = method;
            // Registration is what lets the saves of other units reach this one.
            store.Register(this);
        }

        public event UnitOfWorkDisposingHandler Disposing;

        public string Name { get; }

        public NotificationMethod Method { get; }

        public bool Disposed { get; private set; }

        public EntityRepositoryParameter EntityRepositoryParameter { get; } = new EntityRepositoryParameter();

        internal XmlDataStore Store { get; }

        public IEntityRepository<T> GetRepository<T>() where T : PocoBase
        {
            lock (_repositories)
            {
                // The same repository comes back for a type each time, so event subscriptions and
                // tracked entities stay with it.
                if (!_repositories.TryGetValue(typeof(T), out var repository))
                {
                    repository = new EntityRepository<T>(this);
                    _repositories[typeof(T)] = repository;
                }
                return (IEntityRepository<T>)repository;
            }
        }

        public T CreateObject<T>() where T : PocoBase
        {
            return GetRepository<T>().CreateObject();
        }

        public IActiveEntities<T> CreateActiveEntities<T>() where T : PocoBase
        {
            return new ActiveEntities<T> { UnitOfWork = this };
        }

        public bool Changed()
        {
            return Repositories().Any(r => r.HasChanges);
        }

        public int Save()
        {
            var committed = new List<Tuple<IEntityRepositoryInternal, List<IStateInfo>>>();
            // Holding the store lock across all commits and the write keeps another unit's save
            // from interleaving.
            lock (Store.SyncRoot)
            {
                foreach (var repository in Repositories().Where(r => r.HasChanges))
                {
                    committed.Add(Tuple.Create(repository, repository.CommitTo(Store)));
                }
                // With nothing pending the file is not written and no events are raised.
                if (committed.Count == 0)
                {
                    return 0;
                }
                Store.Write();
            }
            // Accepting runs after the lock is released, so the event handlers run without it.
            foreach (var commit in committed)
            {
                commit.Item1.AcceptCommit(commit.Item2, true);
            }
            // The others always take over the saved rows; the flag only decides events, and the
            // receiver also drops them when its own method is None.
            foreach (var other in Store.OtherUnitsOfWork(this))
            {
                other.TakeOverSavedRows(Method != NotificationMethod.None);
            }
            // The number of rows added, modified or deleted over all repositories.
            return committed.Sum(c => c.Item2.Count);
        }

        public void CancelEdit()
        {
            foreach (var repository in Repositories())
            {
                repository.Cancel();
            }
        }

        public void Dispose()
        {
            if (Disposed)
            {
                return;
            }
            // Handlers run before unregistering, while the unit is still reachable; repeated
            // Dispose calls do nothing.
            Disposing?.Invoke(this);
            Store.Unregister(this);
            Disposed = true;
        }

        private void TakeOverSavedRows(bool notify)
        {
            foreach (var repository in Repositories())
            {
                repository.Refresh(notify && Method != NotificationMethod.None);
            }
        }

        private List<IEntityRepositoryInternal> Repositories()
        {
            // A copy, so callers iterate without the lock while new repositories may be added.
            lock (_repositories)
            {
                return _repositories.Values.ToList();
            }
        }
    }

    /// <summary>A live view of the current rows of one type in a unit of work.</summary>
    internal class ActiveEntities<T> : IActiveEntities<T> where T : PocoBase
    {
        private IUnitOfWork _unitOfWork;

        public event ActiveEntitiesChangedHandler<T> ObjectSetChanged;

        public IUnitOfWork UnitOfWork
        {
            get => _unitOfWork;
            set
            {
                // Unsubscribes from the old unit's repository first; GetRepository returns the
                // cached instance, so the handler removed is the one that was added.
                if (_unitOfWork != null)
                {
                    Repository.ObjectSetChanged -= OnRepositoryChanged;
                }
                _unitOfWork = value;
                if (_unitOfWork != null)
                {
                    Repository.ObjectSetChanged += OnRepositoryChanged;
                }
            }
        }

        /// <summary>
        /// Counts the current view, pending adds in and pending deletes out; 0 without a unit of
        /// work.
        /// </summary>
        public int Count => Repository?.Count() ?? 0;

        public bool IsModified => ((IEntityRepositoryInternal)Repository)?.HasChanges ?? false;

        private IEntityRepository<T> Repository => _unitOfWork?.GetRepository<T>();

        public T CreateAndAddObject()
        {
            var entity = Repository.CreateObject();
            Repository.Add(entity);
            // Repository.Add raises nothing, so the view announces the new entity itself.
            Raise(ObjectSetChangedTypes.Update);
            return entity;
        }

        public void Delete(T entity)
        {
            Repository.Delete(entity);
            // Subscribers get the repository's Deleted event first, then this Update.
            Raise(ObjectSetChangedTypes.Update);
        }

        public IEnumerator<T> GetEnumerator() => (Repository ?? Enumerable.Empty<T>()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
            // Detaching through the setter removes the repository subscription.
            UnitOfWork = null;
        }

        private void OnRepositoryChanged(object sender, ObjectSetChangedEventArgs e)
        {
            ObjectSetChanged?.Invoke(this, e);
        }

        private void Raise(ObjectSetChangedTypes type)
        {
            ObjectSetChanged?.Invoke(this, new ObjectSetChangedEventArgs(type));
        }
    }
}
