/*
 * Forecast rows form a tree: ParentID and Childs link a sum row to its rows. Betrag sits beside
 * BetragHauswaehrung, and both amounts, like Valuta, can be missing.
 */
using System;
using System.Collections.Generic;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.Interfaces.Prognose
{
    /// <summary>A row of the forecast; a sum row holds its children.</summary>
    public interface IPrognoseBuchung
    {
        int ID { get; }

        int ParentID { get; set; }

        object Marker { get; set; }

        PrognoseBuchungType PrognoseBuchungType { get; }

        IAuswertungBuchung AuswertungBuchung { get; }

        decimal? Betrag { get; set; }

        decimal? BetragHauswaehrung { get; set; }

        DateTime? Valuta { get; }

        bool Kursiv { get; }

        List<IPrognoseBuchung> Childs { get; }
    }
}
