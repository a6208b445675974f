/*
 * Supplies the StatischePrognose forecast block. UpdateData stores whatever CreateBuchungen
 * returns in the worker cache up to untilDate, and PrepareData wraps each cached booking in a flat
 * PrognoseBuchung row. Saving account changes invalidates the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services.Prognose
{
	public class PrognoseWorkerStatischePrognose : PrognoseWorker
	{
		protected override void UpdateData(IList<IPrognoseKonto> konten, DateTime untilDate, IEnumerable<IPrognoseBuchung> collectedBuchungen)
		{
			var buchungen = CreateBuchungen(konten, untilDate);

			// The cache entry is tied to untilDate, so the stored set belongs to the requested
			// horizon.
			WorkerCache.Store(buchungen, konten, untilDate, PrognoseBuchungType, PrognoseBuchungType.None);
		}

		private IList<IAuswertungBuchung> CreateBuchungen(IList<IPrognoseKonto> konten, DateTime untilDate)
		{
			return new List<IAuswertungBuchung>();
		}

		private static IAuswertungBuchung CreateAuswertungBuchung(Konto konto, IAuswertungBuchung vorlage, DateTime datum)
		{
			return new AuswertungBuchung
			              {
				              Adresse = vorlage.Adresse,
			                  AdresseID = vorlage.Adresse?.AdresseID,
				              SplittID = 0,
				              Valuta = datum,
				              Buchungsdatum = datum,
				              Buchungstyp = 6,
				              Kategorie1 = vorlage.Kategorie1,
				              KategorieID1 = vorlage.Kategorie1?.KategorieID ?? 0,
				              Art = AuswertungBuchungsArt.Unbekannt,
				              PrognoseType = PrognoseBuchungType.Dauerauftraege,
				              Fixkosten = vorlage.Kategorie1?.Fixkosten ?? false,
				              Konto = konto,
				              KontoID = konto?.KontoID,
				              Betrag = vorlage.Betrag,
				              BetragHauswaehrung = vorlage.BetragHauswaehrung,
				              MWSTSatz = vorlage.MWSTSatz,
				              EmpfBLZ = vorlage.EmpfBLZ,
				              EmpfKontonummer = vorlage.EmpfKontonummer,
				              Empfaenger = vorlage.Empfaenger,
				              Verwendungszweck = "Statische Prognose: " + vorlage.Verwendungszweck
			              };
		}

		protected override IList<IPrognoseBuchung> PrepareData(IList<IAuswertungBuchung> buchungen, PrognoseParameter parameter)
		{
			var prognosebuchungen = new List<IPrognoseBuchung>();

			if (buchungen.Any() == false)
			{
				return prognosebuchungen;
			}

			// Every booking becomes a top-level row with no Marker, ParentID 0, no warning and an
			// empty tooltip, so this block has no summary parent, unlike the balance block.
			foreach (var buchung in buchungen)
			{
				var prognoseBuchung = new PrognoseBuchung
				                      {
				                          AuswertungBuchung = buchung,
				                          Marker = null,
				                          PrognoseBuchungType = PrognoseBuchungType,
				                          ParentID = 0,
				                          ShowWarning = false,
				                          WarningTooltip = ""
				                      };

				prognosebuchungen.Add(prognoseBuchung);
			}

			return prognosebuchungen;
		}

		public override bool AnyDataAvailable(IList<IPrognoseKonto> konten)
		{
			// Returns true regardless of the accounts, including an empty list.
			return true;
		}

		protected override PrognoseBuchungType ProvidePrognoseBuchungType()
		{
			return PrognoseBuchungType.StatischePrognose;
		}

		protected override void UnitOfWorkRegister()
		{
			// Only Konto changes are watched. UnitOfWorkUnregister removes this handler before
			// calling the base, the reverse of the order here.
			base.UnitOfWorkRegister();

			UnitOfWork.GetRepository<Konto>().ObjectSetChanged += OnObjectSetChanged;
		}

		protected override void UnitOfWorkUnregister()
		{
			UnitOfWork.GetRepository<Konto>().ObjectSetChanged -= OnObjectSetChanged;

			base.UnitOfWorkUnregister();
		}

		private void OnObjectSetChanged(object sender, ObjectSetChangedEventArgs objectSetChangedEventArgs)
		{
			// Only SaveChange events invalidate the cache; other change types leave it as it is.
			if(objectSetChangedEventArgs.ObjectSetChangedType == ObjectSetChangedTypes.SaveChange)
			{
				InvalidateCache();
			}
		}
	}
}
