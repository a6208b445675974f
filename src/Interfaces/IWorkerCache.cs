using System;
using System.Collections.Generic;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.Interfaces.Prognose
{
    /// <summary>The rows of a worker per account, each account with the date up to which they are complete.</summary>
    public interface IWorkerCache
    {
        void Store(IList<IAuswertungBuchung> buchungen, IEnumerable<IPrognoseKonto> konten, DateTime validUntil, PrognoseBuchungType prognoseType, PrognoseBuchungType prognoseTypeAutomatischeGegenbuchung = 0);

        IEnumerable<IAuswertungBuchung> GetCachedData(IList<IPrognoseKonto> konten, DateTime validUntil);

        bool IsValid(IList<IPrognoseKonto> konten, DateTime validUntil);

        void Invalidate();
    }
}
