using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces
{
    /// <summary>
    /// Base of all entities. An entity keeps only its column values; its navigation properties and sets
    /// are computed from the ids through the unit of work that loaded or added it.
    /// </summary>
    public abstract class PocoBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Lets the entity be added with the id 0.</summary>
        public bool AllowIdZero { get; set; }

        /// <summary>Deleted in the data file or marked deleted.</summary>
        public bool IsDeleted { get; internal set; }

        /// <summary>Deleted in its unit of work, not yet saved.</summary>
        public bool IsDeletedNotYetSaved { get; internal set; }

        internal UnitOfWork OwnerUnitOfWork { get; set; }

        public int GetId()
        {
            return (int)EntityTypeInfo.Get(GetType()).Key.GetValue(this);
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(propertyName);
        }

        /// <summary>Called by the repository before the entity is marked deleted.</summary>
        protected internal virtual void OnDeleting()
        {
        }

        /// <summary>The entity of the given id in the same unit of work, or null.</summary>
        protected T GetEntity<T>(int? id) where T : PocoBase
        {
            return id.HasValue && OwnerUnitOfWork != null ? OwnerUnitOfWork.GetRepository<T>().GetById(id.Value) : null;
        }

        /// <summary>The entity of the given id in the same unit of work, else the one set on a detached entity.</summary>
        protected T GetEntity<T>(int? id, T detached) where T : PocoBase
        {
            return GetEntity<T>(id) ?? detached;
        }

        /// <summary>The current entities of a type in the same unit of work that fit the predicate.</summary>
        protected IList<T> GetSet<T>(Func<T, bool> predicate) where T : PocoBase
        {
            return OwnerUnitOfWork == null ? new List<T>() : OwnerUnitOfWork.GetRepository<T>().Where(predicate).ToList();
        }
    }
}
