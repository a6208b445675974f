/*
 * Collects the bookings still pending in an account's outbox for the AnstehendeBuchungen forecast
 * block, plugging into the base class through three overrides. FilterData gathers two sources per
 * account. The first is bookings reached through the account's own outbox entries with AkAktiv 2.
 * The second is counter-account bookings whose outbox entries all carry AkAktiv 2, which pass
 * through CreateGegenBuchung. The combined list is returned through SortItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.Prognose
{
	public class PrognoseWorkerAnstehend : PrognoseWorkerErwartetUndVorgemerktBase
	{
		protected override PrognoseBuchungType ProvidePrognoseBuchungType()
		{
			return PrognoseBuchungType.AnstehendeBuchungen;
		}

		protected override IEnumerable<IAuswertungBuchung> FilterData(IPrognoseKonto konto, DateTime untilDate)
		{
			// An outbox entry counts only when AkAktiv is 2, a Buchung is attached and IsSammler
			// is false; the null check keeps the Select below from yielding null bookings.
			var aktiveBuchungen = konto.AusgangskorbSet
			                           .Where(a => {
				                           if (a.AkAktiv == 2 && a.Buchung != null && !a.IsSammler)
				                           {
					                           return true;
				                           }

				                           return false;
					                           })
			                           .Select(a => a.Buchung);

			var buchungen = new List<IAuswertungBuchung>();
			// Only Buchungstyp 1 with at least one outbox entry and a valuta on or before
			// untilDate is kept. Both sides use .Date, so a valuta on the 20th at 23:59 still
			// passes for an untilDate on the 20th at 00:00.
			buchungen.AddRange(
			                   aktiveBuchungen.Where(
			                                         buchung => buchung.Buchungstyp == 1
			                                                    && buchung.AusgangskorbSet.Any()
			                                                    && buchung.Valuta.Date <= untilDate.Date
			                                        ));

			// These are bookings where this account is the counter-account. The Any() check
			// matters because All() over an empty outbox set returns true, so without it a booking
			// with no outbox entries would pass. A booking with one entry at AkAktiv 2 and another
			// at 4 is excluded.
			var ausgangskorbBuchungQuery = konto.BuchungGegenKontoIDSet.Where(buchung =>
			                                                                  {
				                                                                  if (buchung.GegenBuchungID == null)
				                                                                  {
					                                                                  if (buchung.Buchungstyp == 1)
					                                                                  {
						                                                                  if (buchung.Valuta.Date <= untilDate.Date && buchung.AusgangskorbSet.Any())
						                                                                  {
							                                                                  // jetzt muss ich schauen, ob ALLE AUsgangskorbSeet-Einträge der Buchung den Wert "akAktiv==2" haben
							                                                                  return buchung.AusgangskorbSet.All(
								                                                                  a => a.AkAktiv == 2);
						                                                                  }
					                                                                  }
				                                                                  }

				                                                                  return false;
			                                                                  })
			                                                      .ToList();

			buchungen.AddRange(ausgangskorbBuchungQuery.Select(CreateGegenBuchung));

			return SortItems(buchungen);
		}

		protected override string GetTitle()
		{
			return "Buchungen im Onlinecenter";
		}
	}
}
