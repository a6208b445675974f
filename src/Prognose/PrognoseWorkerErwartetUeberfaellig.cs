/*
 * Selects overdue expected bookings (Buchungstyp 2) whose value date falls strictly before the
 * booking account's LUAbfrage date, or before today if that is unset. Unmatched counter-bookings
 * are added as entries mirrored onto the queried account. untilDate is ignored, so nothing limits
 * the results beyond that cut-off.
 */
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.Prognose
{
    public class PrognoseWorkerErwartetUeberfaellig : PrognoseWorkerErwartetUndVorgemerktBase
    {

        protected override PrognoseBuchungType ProvidePrognoseBuchungType()
        {
            return PrognoseBuchungType.ÜberfälligErwartet;
        }

        protected override IEnumerable<IAuswertungBuchung> FilterData(IPrognoseKonto konto, System.DateTime untilDate)
        {
            var result = new List<IAuswertungBuchung>();

            // The strict "<" is the exact complement of the ">=" lower bound in
            // PrognoseWorkerErwartet. A booking on the cut-off day therefore lands in the Erwartet
            // list rather than here.
            result.AddRange(konto.BuchungKontoIDSet.Where(buchung => buchung.Buchungstyp == 2 && buchung.Valuta.Date < (buchung.Konto.LUAbfrage ?? Today).Date));

            // Daten fuer die Gegenbuchung auch beruecksichtigen. Hier muss das GegenkontoID mit dem aufrufenden Konto Verglichen werden
            var gegenbuchungen = konto.BuchungGegenKontoIDSet.Where(buchung => buchung.GegenBuchungID.GetValueOrDefault() == 0 && buchung.Buchungstyp == 2 && buchung.Valuta.Date < (buchung.Konto.LUAbfrage ?? Today).Date).ToList();

            result.AddRange(gegenbuchungen.Select<Buchung,IAuswertungBuchung>(CreateGegenBuchung));

            return SortItems(result);
        }

        protected override string GetTitle()
        {
            return "Summe überfälliger erwarteter Buchungen";
        }
    }
}
