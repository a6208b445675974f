using System;
using System.Collections.Generic;

namespace Rendazo.DalraNex.Services.PocoEntities.Interface
{
    /// <summary>An account as the forecast sees it.</summary>
    public interface IPrognoseKonto
    {
        int KontoID { get; }

        string Kontoname { get; }

        /// <summary>Selected by the caller of the running forecast (not only added for it).</summary>
        bool KontoUsedForPrognose { get; set; }

        int KontotypID { get; }

        decimal? Kontostand { get; }

        decimal? Bankkontostand { get; }

        int? OnlineZugang { get; }

        Waehrung Waehrung { get; }

        IList<Buchung> BuchungKontoIDSet { get; }

        IList<Buchung> BuchungGegenKontoIDSet { get; }

        IList<Ausgangskorb> AusgangskorbSet { get; }

        decimal GetKontostandZuDatum(DateTime datum, bool mitErwarteten, bool mitVorgemerkten, bool mitZukuenftigen);
    }
}
