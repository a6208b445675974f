/*
 * Start and Stop bracket one timing under the same id; Save and both readers work through the unit
 * of work they are given.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.Interfaces
{
    /// <summary>Times operations and keeps them in the performance log.</summary>
    public interface IPerformanceTracker
    {
        void Start(string id);

        void Stop(string id, bool showHint);

        void Save(IUnitOfWork defaultUnitOfWork);

        string GetPerformanceInfo(IUnitOfWork unitOfWork);

        decimal GetAverageFromLast10Calls(string id, IUnitOfWork unitOfWork);
    }
}
