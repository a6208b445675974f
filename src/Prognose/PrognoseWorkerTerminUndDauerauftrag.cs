/*
 * Turns scheduled and standing orders (Termin) into forecast bookings for the selected accounts.
 * GetTermineToCheck collects the orders that touch the accounts. UpdateData subscribes to each
 * order and extends its schedule up to the horizon, sequentially or in parallel depending on an
 * estimated booking count. GetBuchungen then reads the resulting bookings, and PrepareData links
 * split children to their split parent. Changes to the order repository or to a single order's
 * forecast invalidate the cache.
 */
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Rendazo.DalraNex.Services.Prognose
{
	public class PrognoseWorkerTerminUndDauerauftrag : PrognoseWorker
	{
		/// <summary>
		/// Links a booking to the current split parent only if that booking carries a nonzero
		/// SplittID. Otherwise it returns false so the caller can end the split group.
		/// </summary>
		private static bool UpdateSplittParent(IPrognoseBuchung splittParent, IPrognoseBuchung pBuchung)
		{
			if (splittParent != null)
			{
				if (pBuchung.AuswertungBuchung.SplittID.GetValueOrDefault() != 0)
				{
					pBuchung.ParentID = splittParent.ID;
					pBuchung.Marker = splittParent.Marker;
					return true;
				}
			}
			return false;
		}

		public class TerminEintrag
		{
			public int KontoId { get; set; }
			public Termin Termin { get; set; }
		}

		#region Eventhandling
		private void OnTerminObjectSetChanged(object sender, Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces.ObjectSetChangedEventArgs objectSetChangedEventArgs)
		{
			// Reacts only once a commit has finished, not to intermediate changes.
			if (objectSetChangedEventArgs.ObjectSetChangedType == Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces.ObjectSetChangedTypes.CommitFinished)
			{
				IStateInfos changedInfos = objectSetChangedEventArgs.StateInfos as IStateInfos;
				ISummarizedStateInfos summarized = changedInfos?.SummarizedInfos;
				if (summarized != null)
				{
					// es muss neu aufgebaut werden, wenn
					if ((summarized.NewCount > 0) || (summarized.DeleteCount > 0) || (summarized.ModifiedCount > 0))
					{
						InvalidateCache();
					}
					if (summarized.DeleteCount > 0)
					{
						// Deleted orders lose the handler that UpdateData attached, so they no
						// longer trigger invalidation.
						foreach (Termin eintrag in changedInfos.Infos.Where(i => i.State == EntityState.Deleted).Select(i => i.Entity).OfType<Termin>().ToList())
						{
							eintrag.TerminPrognoseChanged -= OnTerminPrognoseChanged;
						}
					}
				}
			}
		}
		#endregion

		protected override void UpdateData(IList<IPrognoseKonto> konten, DateTime untilDate, IEnumerable<IPrognoseBuchung> collectedBuchungen)
		{
			if (!konten.Any())
			{
				// Empty accounts or an empty order list return without storing anything in the
				// cache.
				return;
			}
			List<Termin> termine = GetTermineToCheck(konten);
			if (!termine.Any())
			{
				return;
			}
			int monate;
			int anzahlBuchungen;
			TimeSpan scheduleRange = untilDate - Today;
			// Rounds the horizon up to whole 30-day months. For example, 90 days gives (90+29)/30
			// = 3 and 45 days gives 2.
			monate = (int)((scheduleRange.TotalDays + 29) / 30);
			// Estimate with 2 one-off orders, 3 weekly and 5 other orders over 3 months: 2 + 3*3*4
			// + 7*3 = 59. One-off orders are counted again in one of the other terms. That total
			// stays below 500, so the orders are processed sequentially.
			anzahlBuchungen = termine.Count(t => t.Turnus.GetValueOrDefault() == 0) + termine.Count(t => t.WocheMonat == true) * monate * 4 + termine.Count(t => t.WocheMonat != true) * monate;
			foreach (Termin termin in termine)
			{
				// Removing before adding keeps repeated runs from attaching the handler more than
				// once.
				termin.TerminPrognoseChanged -= OnTerminPrognoseChanged;
				termin.TerminPrognoseChanged += OnTerminPrognoseChanged;
			}
			// Parallel gerechnet wird eher schlechter
			if (anzahlBuchungen < 500)
			{
				foreach (Termin termin in termine)
				{
					termin.UpdateToEnd(untilDate);
				}
			}
			else
			{
				// UpdateToEnd runs concurrently for different orders here.
				Parallel.ForEach(termine, termin => termin.UpdateToEnd(untilDate));
			}
			WorkerCache.Store(null, konten, untilDate, PrognoseBuchungType, PrognoseBuchungType.None);
		}

		private List<Termin> GetTermineToCheck(IList<IPrognoseKonto> konten)
		{
			IEntityRepository<Termin> terminRepository = UnitOfWork.GetRepository<Termin>();
			List<Termin> result = new List<Termin>();
			// Each account's id is copied into a local so the query captures that account's value.
			foreach (IPrognoseKonto aktKonto in konten.OrderBy(konto => konto.Kontoname))
			{
				int aktKontoId = aktKonto.KontoID;
				result.AddRange
				(
					terminRepository.Where
					(
						t =>
							(t.KontoID == aktKontoId || t.GegenkontoID == aktKontoId || (t.TypeEnum == AuswertungBuchungType.Sammelueberweisungsposition && t.Konto.GegenkontoID == aktKontoId)) 
							&& 
							Termin.UseTerminInPrognose(t)
					)
				);
				// Splitts sind in der Datenbank im Hauptsplitt gebucht, aber technisch gesehen muss auch
				// der Hauptsplitt als Termin angesehen werden
				// der Abgleich auf das Gegenkonto ist dafür notwendig, da ein Splitt 
				// auf beiden Konten als Details gebucht wird
				List<Termin> hauptSplittTermine = terminRepository.Where(t => t.HauptSplittTermin != null && t.GegenkontoID == aktKontoId && Termin.UseTerminInPrognose(t.HauptSplittTermin)).ToList();
				result.AddRange(hauptSplittTermine.Select(t => t.HauptSplittTermin));
			}
			// One order can match several selected accounts, for example as account and as counter
			// account, so duplicates are removed.
			return result.Distinct().ToList();
		}

		private void OnTerminPrognoseChanged(Termin termin)
		{
			InvalidateCache();
		}

		protected override IList<IAuswertungBuchung> GetBuchungen(IList<IPrognoseKonto> konten, DateTime untilDate)
		{
			// Orders found through a counter account also yield bookings on other accounts. The
			// filter keeps only bookings on the selected accounts.
			List<IAuswertungBuchung> buchungen = GetTermineToCheck(konten).SelectMany(t => t.BuchungenFuerPrognose(untilDate)).Where
			(
				b => konten.Any
				(
					k => k.KontoID == b.KontoID
				)
			).ToList();
			foreach (IAuswertungBuchung buchung in buchungen)
			{
				if (!buchung.Termin.IstPlanungsbuchung)
				{
					// Target ist hier Int und nicht Enum, deshalb muss auch die Wertesemantik verwendet werden
					buchung.Buchungstyp = 8;
				}
			}
			return buchungen;
		}

		protected override IList<IPrognoseBuchung> PrepareData(IList<IAuswertungBuchung> buchungen, PrognoseParameter parameter)
		{
			List<IPrognoseBuchung> result = new List<IPrognoseBuchung>();
			if (!buchungen.Any())
			{
				return result;
			}
			// Relies on split children directly following their split booking in the input order.
			// Parent P followed by children C1 and C2 gives both P as ParentID. The first
			// non-split booking after them clears the parent.
			PrognoseBuchung splittParent = null;
			foreach (IAuswertungBuchung buchung in buchungen)
			{
				PrognoseBuchung aktBuchung = new PrognoseBuchung()
				{ 
					AuswertungBuchung = buchung,
					Marker = buchung.Termin,
					PrognoseBuchungType = PrognoseBuchungType
				};
				if (buchung.IsSplitKategorie)
				{
					splittParent = aktBuchung;
				}
				else
				{
					if (!UpdateSplittParent(splittParent, aktBuchung))
					{
						splittParent = null;
					}
				}
				result.Add(aktBuchung);
			}
			return result;
		}

		public override bool AnyDataAvailable(IList<IPrognoseKonto> konten)
		{
			// A missing unit of work makes the lifted comparison false.
			return UnitOfWork?.GetRepository<Termin>().Count() > 0;
		}

		protected override PrognoseBuchungType ProvidePrognoseBuchungType()
		{
			return PrognoseBuchungType.TerminDauerauftrag;
		}

		protected override void UnitOfWorkRegister()
		{
			base.UnitOfWorkRegister();
			UnitOfWork.GetRepository<Termin>().ObjectSetChanged += OnTerminObjectSetChanged;
		}

		protected override void UnitOfWorkUnregister()
		{
			UnitOfWork.GetRepository<Termin>().ObjectSetChanged -= OnTerminObjectSetChanged;
			base.UnitOfWorkUnregister();
		}
	}
}
