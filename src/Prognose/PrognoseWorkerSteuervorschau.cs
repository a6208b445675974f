/*
 * Turns the yearly tax forecasts of the external tax preview model into forecast bookings.
 * UpdateData selects the active years due between today and the horizon and builds one booking per
 * year with a nonzero result. It stores that list in WorkerCache, and PrepareData wraps each
 * stored booking in a PrognoseBuchung tagged with its year. The model is resolved lazily through
 * CheckVorschauModel and shared by Enabled, the registration methods and UpdateData. Its
 * DataChangedForExtern event invalidates the cache.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Rendazo.DalraNex.Services.Prognose
{
	public class PrognoseWorkerSteuervorschau : PrognoseWorker
	{
		private ISteuervorschauExtern _vorschauModel;

		protected override void UpdateData(IList<IPrognoseKonto> konten, DateTime untilDate, IEnumerable<IPrognoseBuchung> collectedBuchungen)
		{
			// When disabled, a null booking list is still stored for these accounts and this
			// horizon, so the cache holds an empty result.
			if (!Enabled)
			{
				WorkerCache.Store(null, konten, untilDate, PrognoseBuchungType, PrognoseBuchungType.None);
				return;
			}
			WorkerCache.Invalidate();
			List<ISteuervorschauExternData> jahreList = _vorschauModel.Jahre.Where
			(
				j =>
				{
					if (!j.PrognoseAktiv)
					{
						return false;
					}
					// The lower bound compares the full timestamp, while the upper bound below
					// compares only the date part. A year dated late on the untilDate day
					// therefore still passes.
					if (j.PrognoseDatum < Today)
					{
						return false;
					}
					if (j.PrognoseDatum.Date > untilDate)
					{
						return false;
					}
					// A KontoId of 0 means the year is not bound to an account and is always kept.
					return j.KontoId == 0 || konten.Any(k => k.KontoID == j.KontoId);
				}
			).ToList();
			List<IAuswertungBuchung> buchungen = new List<IAuswertungBuchung>();
			foreach (ISteuervorschauExternData jahr in jahreList)
			{
				if (jahr.Ergebnis != 0)
				{
					// Null when the year has no account or none of the given accounts matches.
					IPrognoseKonto aktKonto = konten.FirstOrDefault(k => k.KontoID == jahr.KontoId);
					AuswertungBuchung buchung = new AuswertungBuchung()
					{
						Valuta = jahr.PrognoseDatum,
						Buchungsdatum = jahr.PrognoseDatum,
						Buchungstyp = 5,
						Konto = aktKonto as Konto,
						KontoID = jahr.KontoId,
						Kontoname = (aktKonto == null || aktKonto.KontoID == 0) ? "(kein Konto)" : string.Empty,
						Betrag = jahr.Ergebnis,
						BetragHauswaehrung = jahr.Ergebnis,
						Verwendungszweck = String.Format(CultureInfo.CurrentCulture, "zu erwartende {0} {1}", jahr.ErgebnisText, jahr.Jahr),
						Kategorie1 = KategorieOhneNamen,
						PrognoseType = PrognoseBuchungType,
						SteuerRelevanz = jahr.Jahr
					};
					buchungen.Add(buchung);
				}
				else 
				{
					// A zero result from a year not yet calculated triggers a calculation. That
					// year gets no booking in this pass.
					if (jahr.NichtBerechnet)
					{
						_vorschauModel.Calculate(jahr.Jahr, true);
					}
				}
			}
			WorkerCache.Store(buchungen, konten, untilDate, PrognoseBuchungType, PrognoseBuchungType.None);
		}

		protected override IList<IPrognoseBuchung> PrepareData(IList<IAuswertungBuchung> buchungen, PrognoseParameter parameter)
		{
			List<IPrognoseBuchung> result = new List<IPrognoseBuchung>();
			if (!buchungen.Any())
			{
				return result;
			}
			result.AddRange
			(
				buchungen.Select
				(
					buchung => new PrognoseBuchung()
					{
						AuswertungBuchung = buchung,
						Marker = PrognoseBuchungType.Steuervorschau,
						PrognoseBuchungType = PrognoseBuchungType.Steuervorschau,
						Tag = buchung.SteuerRelevanz
					}
				)
			);
			return result;
		}

		/// <summary>
		/// Ignores the accounts, because years without an account apply to every account.
		/// </summary>
		public override bool AnyDataAvailable(IList<IPrognoseKonto> konten)
		{
			return Enabled;
		}

		protected override PrognoseBuchungType ProvidePrognoseBuchungType()
		{
			return PrognoseBuchungType.Steuervorschau;
		}

		protected override void UnitOfWorkRegister()
		{
			base.UnitOfWorkRegister();
			CheckVorschauModel();
			if (_vorschauModel != null)
			{
				_vorschauModel.DataChangedForExtern += ExternDataChanged;
			}
		}

		protected override void UnitOfWorkUnregister()
		{
			// Resolved again here so the handler can be removed even if registration ran before
			// the model was available.
			CheckVorschauModel();
			if (_vorschauModel != null)
			{
				_vorschauModel.DataChangedForExtern -= ExternDataChanged;
			}
			base.UnitOfWorkUnregister();
		}

		private void ExternDataChanged(object sender, SteuervorschauExternDataEventArgs e)
		{
			InvalidateCache();
		}

		/// <summary>
		/// If resolving yields null, it is retried on every later call.
		/// </summary>
		private void CheckVorschauModel()
		{
			if (_vorschauModel == null)
			{
				_vorschauModel = DataProviderContainer.Resolve<ISteuervorschauExtern>();
			}
		}

		private bool Enabled
		{
			get
			{
				CheckVorschauModel();
				return _vorschauModel != null && _vorschauModel.Enabled;
			}
		}
	}
}
