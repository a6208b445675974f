/*
 * GetPrognose answers a PrognoseParameter directly, while GetPrognoseAsync hands its rows to the
 * request's callback. WorkerDataChanged takes the kind of row that changed, the same type
 * PrognoseDataChanged passes to listeners.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;

namespace Rendazo.DalraNex.Services.Interfaces.Prognose
{
    /// <summary>The financial forecast: one worker per kind of row.</summary>
    public interface IPrognoseCache
    {
        event PrognoseDataChanged PrognoseDataChanged;

        IEnumerable<IPrognoseBuchung> GetPrognose(PrognoseParameter prognoseParameter);

        Task GetPrognoseAsync(PrognoseParameterAsync prognoseParameter);

        void SetUnitOfWork(IUnitOfWork unitOfWork);

        void WorkerDataChanged(PrognoseBuchungType prognoseBuchungType);

        void Reset();
    }
}
