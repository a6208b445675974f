using System;
using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;

namespace Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces
{
    public delegate void UnitOfWorkDisposingHandler(IUnitOfWork unitOfWork);

    public delegate void ActiveEntitiesChangedHandler<T>(IActiveEntities<T> sender, ObjectSetChangedEventArgs e) where T : PocoBase;

    /// <summary>How a unit of work hears of the saves of the others.</summary>
    public enum NotificationMethod
    {
        /// <summary>Sends and receives no change notifications.</summary>
        None,
        WPF,
        PollingLevelLow
    }

    public class EntityRepositoryParameter
    {
        public bool PreloadAtStartup { get; set; }

        public bool ResetMasterChildSetsOnPreload { get; set; }
    }

    /// <summary>Own copies of the rows of a data file, with tracked adds, changes and deletes.</summary>
    public interface IUnitOfWork : IDisposable
    {
        event UnitOfWorkDisposingHandler Disposing;

        bool Disposed { get; }

        EntityRepositoryParameter EntityRepositoryParameter { get; }

        IEntityRepository<T> GetRepository<T>() where T : PocoBase;

        T CreateObject<T>() where T : PocoBase;

        IActiveEntities<T> CreateActiveEntities<T>() where T : PocoBase;

        bool Changed();

        /// <summary>Writes the pending changes to the data file; returns the number of rows written.</summary>
        int Save();

        void CancelEdit();
    }

    public interface IUnitOfWorkProvider
    {
        IUnitOfWork GetUnitOfWork(string name, NotificationMethod method = NotificationMethod.WPF);
    }

    /// <summary>A live view of the rows of one type in a unit of work.</summary>
    public interface IActiveEntities<T> : IEnumerable<T>, IDisposable where T : PocoBase
    {
        event ActiveEntitiesChangedHandler<T> ObjectSetChanged;

        IUnitOfWork UnitOfWork { get; set; }

        int Count { get; }

        bool IsModified { get; }

        T CreateAndAddObject();

        void Delete(T entity);
    }
}
