/*
 * Builds the current-balance block of the forecast in two steps. UpdateData turns each account
 * into one synthetic booking holding its balance as of Today and stores the list in the worker
 * cache. PrepareData turns the cached bookings into display rows under an optional summary row.
 * UpdateData resolves the currency calculator into _waehrungsCalculator and clears it at the end,
 * so GetKontoStand, which converts foreign balances with it, works only while UpdateData runs.
 * Saving changes to accounts, bookings or exchange rates invalidates the cache.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services.Prognose
{
	/// <summary>
	/// Prognose, die die (einzelnen) Kontostände wiederholt betrachtet: 
	/// für Kontokorrent, Kassenbuch, Depot, ... 
	/// und summiert sie zusammen, nach Hauswährung
	/// </summary>
	public class PrognoseWorkerKontostaende : PrognoseWorker
    {
        /// <summary>
        /// Set at the start of UpdateData and reset to null at its end; null at any other time.
        /// </summary>
        IWaehrungsCalculator _waehrungsCalculator;

        #region Hier sollen die Kontostand-Einträge, die in den Prognosen angezeigt werden sollen, erzeugt werden 
        /// <summary>
        /// Hier sollen Kontostand-Einträge generiert werden
        /// </summary>
        protected override void UpdateData(IList<IPrognoseKonto> konten, DateTime untilDate, IEnumerable<IPrognoseBuchung> collectedBuchungen)
        {
            // With no accounts nothing is stored in the cache at all, not even an empty list.
            if (konten.Any() == false)
            {
                return;
            }

            _waehrungsCalculator = DataProviderContainer.Resolve<IWaehrungsCalculator>();

            var datum = Today;
            var buchungen = new List<IAuswertungBuchung>();

            // Timestamps step up one second per row: the first account in name order gets Today
            // plus 2 seconds, the second Today plus 3, and so on, so every balance row has its own
            // time.
            datum = datum.AddSeconds(1);

            foreach (var konto in konten.OrderBy(konto => konto.Kontoname))
            {
                GetKontoStand(konto, out var kontostand, out var kontostandHauswaehrung);

                // 1 Sekunde hinzurechnen: damit das Kontostand-Datum VOR den vorgemerkten Geldtranstiten liegt.
                datum = datum.AddSeconds(1);

                // The entry is created with Buchungstyp 5. Konto is assigned via 'as Konto', so an
                // IPrognoseKonto that is not a Konto leaves Konto null and the row is dropped
                // later in PrepareData.
                var buchung = new AuswertungBuchung
                              {
                                  Valuta = datum,
                                  Buchungsdatum = datum,
                                  Buchungstyp = 5,
                                  Betrag = kontostand,
                                  BetragHauswaehrung = kontostandHauswaehrung,
                                  Verwendungszweck = string.IsNullOrEmpty(konto.Kontoname) 
					                                     ? "Buchungen ohne Konto" 
					                                     : "Kontostand",

                                  Konto = konto as Konto,
                                  Kategorie1 = KategorieOhneNamen,
                                  PrognoseType = PrognoseBuchungType
                              };

                buchungen.Add(buchung);
            }

            // Stored with DateUtils.SqlCeMaxDate in place of untilDate; the balances are computed
            // for Today whatever horizon was requested.
            WorkerCache.Store(buchungen, konten, DateUtils.SqlCeMaxDate, PrognoseBuchungType, PrognoseBuchungType.None);

            _waehrungsCalculator = null;
        }
        #endregion

        #region Hier soll fertig zu sehendes erzeugt werden 


        /// <summary>
        /// Hier sollen die Kontostände erzeugt werden 
        /// </summary>
        protected override IList<IPrognoseBuchung> PrepareData(IList<IAuswertungBuchung> buchungen, PrognoseParameter parameter)
        {
            var result = new List<IPrognoseBuchung>();

            // Empty input returns an empty list, without a summary row.
            if (buchungen.Any() == false)
            {
                return result;
            }

            PrognoseBuchung summenBuchung = null;
            AuswertungBuchung summenAuswertungBuchung = null;

            // The summary row starts with zero amounts and accumulates the balances of every
            // account row added below.
            if (parameter.AllowCreateParents)
            {
                summenAuswertungBuchung = new AuswertungBuchung
                                          {
                                              Verwendungszweck = "Aktueller Kontostand",
                                              Buchungsdatum = Today,
                                              Valuta = Today,
                                              Kategorie1 = KategorieSumme
                                          };

                summenBuchung = new PrognoseBuchung
                                {
                                    AuswertungBuchung = summenAuswertungBuchung,
                                    PrognoseBuchungType = PrognoseBuchungType
                                };
                // The summary row is its own Marker, and each account row uses the same object as
                // Marker, so the group shares one marker. Without AllowCreateParents the account
                // rows get a null Marker and ParentID 0.
                summenBuchung.Marker = summenBuchung;

                result.Add(summenBuchung);
            }

            int warningCount = 0;

            // Rows whose Konto is null or has KontoUsedForPrognose false are skipped and add
            // nothing to the sum.
            foreach (var buchung in buchungen.Where(bu => bu.Konto?.KontoUsedForPrognose == true))
            {
                var prognoseBuchung =
                    new PrognoseBuchung
                    {
                        AuswertungBuchung = buchung,
                        Marker = summenBuchung,
                        PrognoseBuchungType = PrognoseBuchungType,
                        ParentID = summenBuchung?.ID ?? 0,
                        ShowWarning = buchung.Konto.KontostandAbweichung,
                        WarningTooltip = "Der Programmsaldo weicht vom Banksaldo ab. Wechseln Sie in die Buchungsverwaltung und führen Sie ggf. eine Kontoprüfung durch."
                    };

                if (prognoseBuchung.ShowWarning)
                {
                    warningCount++;
                }

                result.Add(prognoseBuchung);

                if (summenAuswertungBuchung != null)
                {
                    // Example: accounts at 100 and -40 give a summary Betrag of 60. Betrag adds
                    // the raw amounts of every account, while BetragHauswaehrung adds the values
                    // converted to the home currency.
                    summenAuswertungBuchung.Betrag += buchung.Betrag;
                    summenAuswertungBuchung.BetragHauswaehrung += buchung.BetragHauswaehrung;
                }
            }

            if (summenBuchung != null)
            {
                summenBuchung.ShowWarning = warningCount > 0;
                if (warningCount == 0)
                {
                    summenBuchung.WarningTooltip = "Keine Hinweise";
                }
                else
                {
                    // One deviating account yields "einem Konto"; three yield "3 Konten".
                    summenBuchung.WarningTooltip = string.Format(CultureInfo.CurrentCulture, "Bei {0} weicht der Programmsaldo vom Banksaldo ab.", warningCount == 1 ? "einem Konto" : warningCount + " Konten");
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Reports data for any account list, including an empty one.
        /// </summary>
        public override bool AnyDataAvailable(IList<IPrognoseKonto> konten)
        {
            return true;
        }

        protected override PrognoseBuchungType ProvidePrognoseBuchungType()
        {
            return PrognoseBuchungType.KontostandVergangenheit;
        }

        protected override void UnitOfWorkRegister()
        {
            // UnitOfWorkUnregister detaches the same three handlers before calling the base; every
            // += here needs its matching -= there or the handler stays attached to the repository.
            base.UnitOfWorkRegister();

            UnitOfWork.GetRepository<Konto>().ObjectSetChanged += OnObjectSetChanged;
            UnitOfWork.GetRepository<Buchung>().ObjectSetChanged += OnObjectSetChanged;
            UnitOfWork.GetRepository<WaehrungKur>().ObjectSetChanged += OnObjectSetChanged;
        }

        protected override void UnitOfWorkUnregister()
        {
            UnitOfWork.GetRepository<Konto>().ObjectSetChanged -= OnObjectSetChanged;
            UnitOfWork.GetRepository<Buchung>().ObjectSetChanged -= OnObjectSetChanged;
            UnitOfWork.GetRepository<WaehrungKur>().ObjectSetChanged -= OnObjectSetChanged;

            base.UnitOfWorkUnregister();
        }

        private void OnObjectSetChanged(object sender, ObjectSetChangedEventArgs objectSetChangedEventArgs)
        {
            // Only SaveChange events invalidate the cache; other change types leave it as it is.
            if (objectSetChangedEventArgs.ObjectSetChangedType == ObjectSetChangedTypes.SaveChange)
            {
                InvalidateCache();
            }
        }

        /// <summary>
        /// Picks the balance source by account type ID ranges: below 401 the computed balance as of
        /// today, 401 to 500 the stored balance, 501 to 600 the bank balance when an online access
        /// exists, otherwise the stored one. Types from 601 up keep 0.
        /// </summary>
        private void GetKontoStand(IPrognoseKonto konto, out decimal kontostand, out decimal kontostandHauswaehrung)
        {
            kontostand = 0M;

            var datum = Today;

            if (konto.KontotypID < 401)
            {
                kontostand = konto.GetKontostandZuDatum(datum, false, false, false);
            }
            else if (konto.KontotypID < 501)
            {
                kontostand = konto.Kontostand.GetValueOrDefault();
            }
            else if (konto.KontotypID < 601)
            {
                var onlineZugang = konto.OnlineZugang;
                // An OnlineZugang of 0 or less falls back to the stored balance; a null balance
                // becomes 0 through GetValueOrDefault.
                kontostand = onlineZugang > 0 ? konto.Bankkontostand.GetValueOrDefault() : konto.Kontostand.GetValueOrDefault();
            }

            // A zero balance or an account without a currency is copied unchanged, so a
            // foreign-currency balance of 0 never reaches the calculator. A null HausWaehrung
            // counts as foreign, so that balance is converted at the rate as of Today.
            if (kontostand != 0M && konto.Waehrung != null)
            {
                if (!konto.Waehrung.HausWaehrung.GetValueOrDefault())
                {
                    kontostandHauswaehrung = _waehrungsCalculator.ConvertFremdwaehrungToHauswaehrung(kontostand, datum, konto.Waehrung, true);
                }
                else
                {
                    kontostandHauswaehrung = kontostand;
                }
            }
            else
            {
                kontostandHauswaehrung = kontostand;
            }
        }
    }
}
