/*
 * Lists noted bookings (Buchungstyp 4) whose value date is before today and not after untilDate,
 * sorted by the base class's order. Unlike the expected-booking workers, it adds no mirrored
 * counter-bookings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.Prognose
{
    public class PrognoseWorkerVorgemerkt : PrognoseWorkerErwartetUndVorgemerktBase
    {
        protected override PrognoseBuchungType ProvidePrognoseBuchungType()
        {
            return PrognoseBuchungType.Vorgemerkt;
        }

        protected override IEnumerable<IAuswertungBuchung> FilterData(IPrognoseKonto konto, DateTime untilDate)
        {
            // Today is excluded here because PrognoseWorkerVorgemerktZukuenftig covers it with ">=
            // Today".
            return SortItems(konto.BuchungKontoIDSet.Where(buchung => buchung.Buchungstyp == 4 && buchung.Valuta.Date < Today && buchung.Valuta.Date <= untilDate.Date));
        }

        protected override string GetTitle()
        {
            return "Summe überfälliger vorgemerkter Buchungen";
        }
    }
}
