/*
 * Lists noted bookings (Buchungstyp 4) valued from today through untilDate, the complement of
 * PrognoseWorkerVorgemerkt's before-today window. Its rows are always prepared flat and carry the
 * VorgemerktZukuenftig flag from the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.Prognose
{
    public class PrognoseWorkerVorgemerktZukuenftig : PrognoseWorkerErwartetUndVorgemerktBase
    {
        protected override PrognoseBuchungType ProvidePrognoseBuchungType()
        {
            return PrognoseBuchungType.VorgemerktZukünftig;
        }

        protected override IEnumerable<IAuswertungBuchung> FilterData(IPrognoseKonto konto, DateTime untilDate)
        {
            // Called from UpdateData with SqlCeMaxDate, so every future date qualifies there.
            return SortItems(konto.BuchungKontoIDSet.Where(buchung => buchung.Buchungstyp == 4 && buchung.Valuta.Date >= Today && buchung.Valuta.Date <= untilDate.Date));
        }

        protected override string GetTitle()
        {
            return "Zukünftige vorgemerkte Buchungen";
        }

        /// <summary>
        /// Ignores AllowCreateParents, so PrepareData always takes the flat path. As a result, this
        /// worker produces no summary row and does not use its GetTitle text there.
        /// </summary>
        protected override bool ShouldCreateParentPrognoseBuchung(PrognoseParameter parameter)
        {
            return false;
        }
    }
}
