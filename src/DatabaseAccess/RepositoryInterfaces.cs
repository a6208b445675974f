using System;
using System.Collections.Generic;
using System.Data.Entity;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces
{
    /// <summary>
    /// The rows of one entity type inside one unit of work. Enumeration shows the current view:
    /// pending adds included, pending deletes left out.
    /// </summary>
    public interface IEntityRepository<T> : IEnumerable<T> where T : PocoBase
    {
        event EventHandler<ObjectSetChangedEventArgs> ObjectSetChanged;

        string TableName { get; }

        IEnumerable<T> GetAll();

        T GetById(int id);

        /// <summary>A new entity with a fresh, unique id, not yet added.</summary>
        T CreateObject();

        void Add(T entity);

        void Delete(T entity);
    }

    public enum ObjectSetChangedTypes
    {
        Update,
        Added,
        Deleted,
        SaveChange,
        Commited,
        CommitFinished,
        OnSaveChanges,
        OnCancelChanges,
        Reset,
        CleanSet
    }

    public class ObjectSetChangedEventArgs : EventArgs
    {
        public ObjectSetChangedEventArgs(ObjectSetChangedTypes type, object stateInfos = null)
        {
            ObjectSetChangedType = type;
            StateInfos = stateInfos;
        }

        public ObjectSetChangedTypes ObjectSetChangedType { get; }

        /// <summary>An <see cref="IStateInfos"/> for <see cref="ObjectSetChangedTypes.CommitFinished"/>.</summary>
        public object StateInfos { get; }
    }

    public interface IStateInfo
    {
        EntityState State { get; }

        object Entity { get; }
    }

    public interface ISummarizedStateInfos
    {
        int NewCount { get; }

        int DeleteCount { get; }

        int ModifiedCount { get; }
    }

    public interface IStateInfos
    {
        ISummarizedStateInfos SummarizedInfos { get; }

        IEnumerable<IStateInfo> Infos { get; }
    }
}
