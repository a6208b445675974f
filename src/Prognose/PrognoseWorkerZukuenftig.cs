/*
 * Collects the future bookings for the ZukuenftigeBuchungen forecast block. FilterData merges
 * three sources per account into one list returned through SortItems, all capped at untilDate by
 * calendar date. Planned bookings of Buchungstyp 2 or 3 must also lie after Today. Outbox bookings
 * with AkAktiv 4, and counter-account bookings whose outbox entries all carry AkAktiv 4, have no
 * lower bound; the counter-account bookings go through CreateGegenBuchung.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.Prognose
{
	public class PrognoseWorkerZukuenftig : PrognoseWorkerErwartetUndVorgemerktBase
	{
		protected override PrognoseBuchungType ProvidePrognoseBuchungType()
		{
			return PrognoseBuchungType.ZukuenftigeBuchungen;
		}

		protected override IEnumerable<IAuswertungBuchung> FilterData(IPrognoseKonto konto, DateTime untilDate)
		{
			var buchungen = new List<IAuswertungBuchung>();

			// Only the date part of untilDate is used, so a booking on that last day counts at any
			// time of day.
			var bisDatum = untilDate.Date;

			var allowedBuchungen = konto.BuchungKontoIDSet.Where(buchung =>
			                                                     {
				                                                     if (buchung.Buchungstyp == 3 || buchung.Buchungstyp == 2)
				                                                     {
					                                                     // Example: with Today on the 10th and untilDate on
					                                                     // the 20th, valuta dates from the 11th through the
					                                                     // 20th pass, and the 10th itself does not.
					                                                     return buchung.Valuta.Date <= bisDatum && buchung.Valuta.Date > Today;
				                                                     }

				                                                     return false;
			                                                     });

			buchungen.AddRange(allowedBuchungen);

			var buchungenInAusgangskorb = konto.AusgangskorbSet
			                                   .Where(a => {
				                                   // Only entries with AkAktiv 4, an attached Buchung
				                                   // and IsSammler false contribute their Buchung.
				                                   if (a.AkAktiv == 4 && a.Buchung != null && !a.IsSammler)
				                                   {
					                                   return true;
				                                   }

				                                   return false;
					                                   })
			                                   .Select(a => a.Buchung)
			                                   .Where(buchung => buchung.Valuta.Date <= bisDatum);

			buchungen.AddRange(buchungenInAusgangskorb);

			var ausgangskorbBuchungen = konto.BuchungGegenKontoIDSet.Where(buchung =>
			                                                               {
				                                                               if (buchung.GegenBuchungID == null)
				                                                               {
					                                                               if (buchung.Buchungstyp == 1)
					                                                               {
						                                                               // All() is true for an empty AusgangskorbSet, so a
						                                                               // Buchungstyp 1 counter-booking without any outbox
						                                                               // entries is included here. PrognoseWorkerAnstehend,
						                                                               // by contrast, also requires Any().
						                                                               if (buchung.Valuta.Date <= bisDatum &&
						                                                                   buchung.AusgangskorbSet.All(
							                                                                   a => a.AkAktiv == 4))
						                                                               {
							                                                               return true;
						                                                               }
					                                                               }
				                                                               }

				                                                               return false;
			                                                               })
			                                   .ToList();

			buchungen.AddRange(ausgangskorbBuchungen.Select(CreateGegenBuchung));

			return SortItems(buchungen);
		}

		protected override string GetTitle()
		{
			return "Zukünftige Buchungen";
		}

		protected override bool ShouldCreateParentPrognoseBuchung(PrognoseParameter parameter)
		{
			// Returns false for every parameter, whatever it holds.
			return false;
		}
	}
}
