/*
 * Each worker stands for one PrognoseBuchungType. UnitOfWork and PrognoseCache are set from
 * outside, and GetData receives the request together with the rows collected so far.
 * AnyDataAvailable checks the given accounts, and InvalidateCache drops the worker's stored rows.
 */
using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.Interfaces.Prognose
{
    /// <summary>Gives the forecast rows of one kind.</summary>
    public interface IPrognoseWorker
    {
        PrognoseBuchungType PrognoseBuchungType { get; }

        IUnitOfWork UnitOfWork { get; set; }

        IPrognoseCache PrognoseCache { get; set; }

        IEnumerable<IPrognoseBuchung> GetData(PrognoseParameter parameter, IEnumerable<IPrognoseBuchung> collectedBuchungen);

        bool AnyDataAvailable(IList<IPrognoseKonto> konten);

        void InvalidateCache();
    }
}
