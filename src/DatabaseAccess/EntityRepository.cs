/*
 * Keeps, per unit of work and entity type, private entity copies of one store table and tracks
 * each as unchanged, added or deleted, with a text snapshot of its column values to detect edits.
 * Rows are read lazily on first access. The unit of work's Save calls CommitTo under the store
 * lock to push pending work into the store, then AcceptCommit to reset the tracking and raise the
 * change events. Cancel rolls the tracking back, and Refresh, called on the other units after a
 * save, merges stored rows into entries that have no pending change. Every access to the entry
 * list is guarded by a lock on that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.DatabaseAccess
{
    /// <summary>
    /// The operations a unit of work calls on each of its repositories without knowing the entity
    /// type.
    /// </summary>
    internal interface IEntityRepositoryInternal
    {
        bool HasChanges { get; }

        /// <summary>Writes the pending changes into the store (under its lock) and returns what was done.</summary>
        List<IStateInfo> CommitTo(XmlDataStore store);

        void AcceptCommit(List<IStateInfo> infos, bool ownSave);

        void Cancel();

        /// <summary>Takes over the rows another unit of work saved; true when this view changed.</summary>
        bool Refresh(bool notify);

        void Raise(ObjectSetChangedTypes type, object stateInfos = null);
    }

    /// <summary>
    /// An entity stays in the list while its deletion is pending, so that a save can remove its row
    /// and a cancel can bring it back.
    /// </summary>
    internal class EntityRepository<T> : IEntityRepository<T>, IEntityRepositoryInternal where T : PocoBase
    {
        private enum EntryState { Unchanged, Added, Deleted }

        /// <summary>
        /// Snapshot holds the column texts as last loaded, saved or refreshed; it is only read for
        /// Unchanged entries, so Added entries carry none until their save is accepted.
        /// </summary>
        private class Entry
        {
            public T Entity;
            public Dictionary<string, string> Snapshot;
            public EntryState State;
        }

        private readonly UnitOfWork _unitOfWork;
        private readonly EntityTypeInfo _info = EntityTypeInfo.Get(typeof(T));
        private readonly List<Entry> _entries = new List<Entry>();
        /// <summary>
        /// Set on the first read so the table is fetched at most once; a repository never loaded
        /// reports no changes and skips refreshes.
        /// </summary>
        private bool _loaded;

        public EntityRepository(UnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public event EventHandler<ObjectSetChangedEventArgs> ObjectSetChanged;

        public string TableName => _info.TableName;

        public bool HasChanges
        {
            get
            {
                lock (_entries)
                {
                    // An Unchanged entry counts only when a column text differs from its snapshot,
                    // so editing a value and setting it back leaves no change.
                    return _loaded && _entries.Any(e => e.State != EntryState.Unchanged || IsModified(e));
                }
            }
        }

        public IEnumerable<T> GetAll()
        {
            lock (_entries)
            {
                EnsureLoaded();
                // Returns a copy, so callers can enumerate while other threads change the entries,
                // and later adds or deletes do not show in it.
                return _entries.Where(e => e.State != EntryState.Deleted).Select(e => e.Entity).ToList();
            }
        }

        public IEnumerator<T> GetEnumerator() => GetAll().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public T GetById(int id)
        {
            lock (_entries)
            {
                EnsureLoaded();
                // Linear scan; an entity pending deletion is not found, and null comes back when
                // no current entity has the id.
                return _entries.FirstOrDefault(e => e.State != EntryState.Deleted && e.Entity.GetId() == id)?.Entity;
            }
        }

        public T CreateObject()
        {
            var entity = (T)Activator.CreateInstance(typeof(T), true);
            // The id is reserved in the store at once, so it is unique across all units of work
            // even before the entity is added; the entity is not tracked until Add is called.
            _info.Key.SetValue(entity, _unitOfWork.Store.ReserveId(TableName));
            // Setting the owner lets the entity's navigation properties resolve through this unit
            // of work before it is added.
            entity.OwnerUnitOfWork = _unitOfWork;
            return entity;
        }

        public void Add(T entity)
        {
            lock (_entries)
            {
                EnsureLoaded();
                var entry = _entries.FirstOrDefault(e => ReferenceEquals(e.Entity, entity));
                // Adding an entity already tracked does nothing, except that a pending deletion is
                // undone; its edited values are kept.
                if (entry != null)
                {
                    if (entry.State == EntryState.Deleted)
                    {
                        entry.State = EntryState.Unchanged;
                        entity.IsDeletedNotYetSaved = false;
                    }
                    return;
                }
                // An entity from CreateObject already has a nonzero id, so only hand-built ones
                // with id 0 get a reserved id here; AllowIdZero keeps 0 as the real id.
                if (entity.GetId() == 0 && !entity.AllowIdZero)
                {
                    _info.Key.SetValue(entity, _unitOfWork.Store.ReserveId(TableName));
                }
                entity.OwnerUnitOfWork = _unitOfWork;
                // Add raises no event; callers such as ActiveEntities raise their own.
                _entries.Add(new Entry { Entity = entity, State = EntryState.Added });
            }
        }

        public void Delete(T entity)
        {
            lock (_entries)
            {
                EnsureLoaded();
                var entry = _entries.FirstOrDefault(e => ReferenceEquals(e.Entity, entity));
                // Untracked or already deleted entities are ignored and raise no event.
                if (entry == null || entry.State == EntryState.Deleted)
                {
                    return;
                }
                entity.OnDeleting();
                // An entity added since the last save has no stored row, so it is simply dropped;
                // a loaded one stays as Deleted so the save can remove its row and Cancel can
                // restore it.
                if (entry.State == EntryState.Added)
                {
                    _entries.Remove(entry);
                }
                else
                {
                    entry.State = EntryState.Deleted;
                    entity.IsDeletedNotYetSaved = true;
                }
            }
            // Raised after the lock is released, so handlers do not run while holding the entry
            // list.
            Raise(ObjectSetChangedTypes.Deleted);
        }

        /// <summary>
        /// Only writes into the store's in-memory tables and reports what it did; the entry states
        /// stay untouched until AcceptCommit, which Save calls only after the file was written.
        /// </summary>
        public List<IStateInfo> CommitTo(XmlDataStore store)
        {
            var infos = new List<IStateInfo>();
            lock (_entries)
            {
                foreach (var entry in _entries)
                {
                    var id = entry.Entity.GetId();
                    switch (entry.State)
                    {
                        case EntryState.Deleted:
                            store.Remove(TableName, id);
                            infos.Add(new StateInfo(EntityState.Deleted, entry.Entity));
                            break;
                        case EntryState.Added:
                            store.Put(TableName, id, _info.ReadValues(entry.Entity));
                            infos.Add(new StateInfo(EntityState.Added, entry.Entity));
                            break;
                        default:
                            // An Unchanged entry is written only when a column text differs from
                            // its snapshot; otherwise no row is touched and no info is added.
                            if (IsModified(entry))
                            {
                                store.Put(TableName, id, _info.ReadValues(entry.Entity));
                                infos.Add(new StateInfo(EntityState.Modified, entry.Entity));
                            }
                            break;
                    }
                }
            }
            return infos;
        }

        public void AcceptCommit(List<IStateInfo> infos, bool ownSave)
        {
            lock (_entries)
            {
                // Pending deletions are now gone from the store, so their entries are dropped;
                // every other entry becomes Unchanged with a fresh snapshot as the baseline for
                // later edits.
                _entries.RemoveAll(e => e.State == EntryState.Deleted);
                foreach (var entry in _entries)
                {
                    entry.State = EntryState.Unchanged;
                    entry.Snapshot = _info.ReadValues(entry.Entity);
                }
            }
            // Flags the entities this save deleted, which are no longer tracked here.
            foreach (var info in infos.Where(i => i.State == EntityState.Deleted))
            {
                ((PocoBase)info.Entity).IsDeleted = true;
            }
            // Event order: SaveChange, Added only when the save inserted a row, Update, Commited,
            // CommitFinished carrying the state infos, OnSaveChanges when this unit saved, and
            // CleanSet last.
            var stateInfos = new StateInfos(infos);
            Raise(ObjectSetChangedTypes.SaveChange);
            if (stateInfos.SummarizedInfos.NewCount > 0)
            {
                Raise(ObjectSetChangedTypes.Added);
            }
            Raise(ObjectSetChangedTypes.Update);
            Raise(ObjectSetChangedTypes.Commited);
            Raise(ObjectSetChangedTypes.CommitFinished, stateInfos);
            if (ownSave)
            {
                Raise(ObjectSetChangedTypes.OnSaveChanges);
            }
            Raise(ObjectSetChangedTypes.CleanSet);
        }

        public void Cancel()
        {
            lock (_entries)
            {
                // The state is reset before IsModified is asked, because IsModified ignores any
                // other state; so an entry both edited and deleted gets its values back too.
                // Example: loaded with Name "A", edited to "B", deleted; after Cancel it is
                // Unchanged with Name "A".
                _entries.RemoveAll(e => e.State == EntryState.Added);
                foreach (var entry in _entries)
                {
                    entry.State = EntryState.Unchanged;
                    entry.Entity.IsDeletedNotYetSaved = false;
                    if (IsModified(entry))
                    {
                        _info.WriteValues(entry.Entity, entry.Snapshot);
                    }
                }
            }
            Raise(ObjectSetChangedTypes.OnCancelChanges);
        }

        public bool Refresh(bool notify)
        {
            var changed = false;
            var added = false;
            lock (_entries)
            {
                // An unloaded repository has nothing to merge; its first read fetches the current
                // rows anyway.
                if (!_loaded)
                {
                    return false;
                }
                // The stored rows keyed by the id text of the key column; each row is removed from
                // this map once matched, so what is left at the end is new.
                var rows = _unitOfWork.Store.GetRows(TableName).ToDictionary(r => int.Parse(r[_info.Key.Name]));
                // Iterates a copy because entries are removed inside the loop.
                foreach (var entry in _entries.ToList())
                {
                    // Local work wins: an entry that is added, deleted or edited keeps its own
                    // values, and its stored row is neither applied nor loaded again as a new
                    // entry.
                    if (entry.State != EntryState.Unchanged || IsModified(entry))
                    {
                        rows.Remove(entry.Entity.GetId());
                        continue;
                    }
                    // No stored row for an untouched entry means another unit deleted it and
                    // saved.
                    if (!rows.TryGetValue(entry.Entity.GetId(), out var row))
                    {
                        _entries.Remove(entry);
                        entry.Entity.IsDeleted = true;
                        changed = true;
                        continue;
                    }
                    rows.Remove(entry.Entity.GetId());
                    // A column absent from the row counts as null, since null values are not
                    // written to the file. Example: snapshot Name "A" and a row without Name means
                    // another unit cleared it, so the entity is rewritten with null.
                    if (_info.Columns.Any(c => row.TryGetValue(c.Name, out var v) ? v != entry.Snapshot[c.Name] : entry.Snapshot[c.Name] != null))
                    {
                        _info.WriteValues(entry.Entity, row);
                        entry.Snapshot = _info.ReadValues(entry.Entity);
                        changed = true;
                    }
                }
                // Rows left over were added elsewhere and join as Unchanged entries.
                foreach (var row in rows.Values)
                {
                    _entries.Add(Load(row));
                    changed = added = true;
                }
            }
            // Events fire only when something changed and the caller asked for them; the sequence
            // follows a save but adds Reset before CleanSet and carries no state infos.
            if (changed && notify)
            {
                Raise(ObjectSetChangedTypes.SaveChange);
                if (added)
                {
                    Raise(ObjectSetChangedTypes.Added);
                }
                Raise(ObjectSetChangedTypes.Update);
                Raise(ObjectSetChangedTypes.Commited);
                Raise(ObjectSetChangedTypes.Reset);
                Raise(ObjectSetChangedTypes.CleanSet);
            }
            return changed;
        }

        public void Raise(ObjectSetChangedTypes type, object stateInfos = null)
        {
            ObjectSetChanged?.Invoke(this, new ObjectSetChangedEventArgs(type, stateInfos));
        }

        private void EnsureLoaded()
        {
            // Callers hold the entry lock; the table is read once per repository.
            if (_loaded)
            {
                return;
            }
            _loaded = true;
            _entries.AddRange(_unitOfWork.Store.GetRows(TableName).Select(Load));
        }

        private Entry Load(Dictionary<string, string> row)
        {
            var entity = (T)Activator.CreateInstance(typeof(T), true);
            _info.WriteValues(entity, row);
            entity.OwnerUnitOfWork = _unitOfWork;
            // The snapshot is read back from the entity, not copied from the row, so it has the
            // same text form that IsModified later compares with.
            return new Entry { Entity = entity, Snapshot = _info.ReadValues(entity), State = EntryState.Unchanged };
        }

        private bool IsModified(Entry entry)
        {
            // Added and Deleted entries are handled by their state, not by comparison.
            if (entry.State != EntryState.Unchanged)
            {
                return false;
            }
            var values = _info.ReadValues(entry.Entity);
            // Compares text forms per column; e.g. a decimal 1.50 set to 1.5 changes the text from
            // "1.50" to "1.5" and counts as modified.
            return values.Any(v => v.Value != entry.Snapshot[v.Key]);
        }
    }

    internal class StateInfo : IStateInfo
    {
        public StateInfo(EntityState state, object entity)
        {
            State = state;
            Entity = entity;
        }

        public EntityState State { get; }

        public object Entity { get; }
    }

    internal class StateInfos : IStateInfos, ISummarizedStateInfos
    {
        private readonly List<IStateInfo> _infos;

        public StateInfos(List<IStateInfo> infos)
        {
            _infos = infos;
        }

        public ISummarizedStateInfos SummarizedInfos => this;

        public IEnumerable<IStateInfo> Infos => _infos;

        /// <summary>
        /// Each count scans the list on every access.
        /// </summary>
        public int NewCount => _infos.Count(i => i.State == EntityState.Added);

        public int DeleteCount => _infos.Count(i => i.State == EntityState.Deleted);

        public int ModifiedCount => _infos.Count(i => i.State == EntityState.Modified);
    }
}
