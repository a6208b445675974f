/*
 * Collects expected bookings (Buchungstyp 2) for the Erwartet forecast category. A booking
 * qualifies if its value date lies between its own account's LUAbfrage date (or today, when that
 * is unset) and today. Unmatched bookings that name this account as Gegenkonto are included as
 * mirrored entries. Everything is then sorted before the base class turns it into forecast rows.
 */
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.Prognose
{
    public class PrognoseWorkerErwartet : PrognoseWorkerErwartetUndVorgemerktBase
    {

        protected override PrognoseBuchungType ProvidePrognoseBuchungType()
        {
            return PrognoseBuchungType.Erwartet;
        }

        protected override IEnumerable<IAuswertungBuchung> FilterData(IPrognoseKonto konto, System.DateTime untilDate)
        {
            var result = new List<IAuswertungBuchung>();
            var heute = Today;
            // The upper bound is capped at today. The base class passes DateUtils.SqlCeMaxDate, so
            // maxDate ends up as today. If LUAbfrage is null, only bookings valued today match.
            var maxDate = untilDate.Date;
            if (maxDate > heute)
            {
                maxDate = heute;
            }

            result.AddRange(konto.BuchungKontoIDSet.Where(buchung => buchung.Buchungstyp == 2
                                                                     && buchung.Valuta.Date <= maxDate
                                                                     && buchung.Valuta.Date >= (buchung.Konto.LUAbfrage ?? heute).Date));

            // Daten fuer die Gegenbuchung auch beruecksichtigen. Hier muss das GegenkontoID mit dem aufrufenden Konto Verglichen werden
            var gegenbuchungen = konto.BuchungGegenKontoIDSet.Where(buchung => buchung.GegenBuchungID.GetValueOrDefault() == 0
                                                                               && buchung.Buchungstyp == 2
                                                                               && buchung.Valuta.Date <= maxDate
                                                                               && buchung.Valuta.Date >= (buchung.Konto.LUAbfrage ?? heute).Date)
                .ToList();

            // Each unmatched counter-booking is rebuilt by CreateGegenBuchung as an entry on this
            // account, with its amounts negated.
            result.AddRange(gegenbuchungen.Select<Buchung,IAuswertungBuchung>(CreateGegenBuchung));

            return SortItems(result);
        }

        protected override string GetTitle()
        {
            return "Summe erwarteter Buchungen einschl. heute";
        }
    }
}
