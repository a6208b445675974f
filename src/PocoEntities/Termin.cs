/*
 * Models a scheduled or standing order whose forecast rows are computed by UpdateToEnd and read
 * back by BuchungenFuerPrognose. For each execution date, UpdateToEnd emits the main row, then one
 * row per split part, then, for a transfer, a mirrored row on the counter account. It then swaps
 * the whole list in under a lock, so a reader sees either the old list or the new one, never a
 * half-built list. UseTerminInPrognose excludes split parts because their rows already come with
 * the main order. Navigation properties keep a cached object next to its ID so that both stay in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A scheduled payment or standing order; its executions are worked out up to a date for the forecast.</summary>
    public class Termin : PocoBase
    {
        /// <summary>
        /// Limit used by SetEmpfaengerSafe; a 130-character payee keeps its first 100 characters.
        /// </summary>
        private const int EmpfaengerLaenge = 100;

        /// <summary>
        /// Guards only the swap and the read of the _ausfuehrungen reference; a published list is
        /// never changed afterwards.
        /// </summary>
        private readonly object _ausfuehrungenLock = new object();
        /// <summary>
        /// Starts empty, so BuchungenFuerPrognose returns nothing until UpdateToEnd has run once.
        /// </summary>
        private List<IAuswertungBuchung> _ausfuehrungen = new List<IAuswertungBuchung>();
        private Termin _hauptSplittTermin;
        private Konto _konto;
        private Konto _gegenKonto;
        /// <summary>
        /// One cached category per slot 0..4, matching KategorieID1..KategorieID5; GetKategorie
        /// reuses a slot only while its KategorieID still equals that slot's ID.
        /// </summary>
        private readonly Kategorie[] _kategorien = new Kategorie[5];

        public event Action<Termin> TerminPrognoseChanged;

        /// <summary>The category shown on the mirrored counter rows of transfers.</summary>
        public static Kategorie KategorieAutomatischeGegenbuchung { get; } = new Kategorie { BaumID = -1, KategorieID = -3, Kategoriename = "Automatische Gegenbuchung" };

        public int TerminID { get; set; }

        public int? KontoID { get; set; }

        public int? GegenkontoID { get; set; }

        /// <summary>The next execution.</summary>
        public DateTime? NaechsteAusfuehrung { get; set; }

        /// <summary>The last possible execution, or null for no end.</summary>
        public DateTime? Ende { get; set; }

        /// <summary>The interval count; 0 or null is a one-off order.</summary>
        public int? Turnus { get; set; }

        /// <summary>True: the interval counts weeks; otherwise months.</summary>
        public bool? WocheMonat { get; set; }

        public bool? Aktiv { get; set; }

        /// <summary>A pure planning entry rather than an order at the bank.</summary>
        public bool IstPlanungsbuchung { get; set; }

        public decimal? Betrag { get; set; }

        public string Verwendungszweck { get; set; }

        public int? EmpfAdresseID { get; set; }

        public string Empfaenger { get; set; }

        public string EmpfKontonummer { get; set; }

        public string EmpfBLZ { get; set; }

        public int? Location { get; set; }

        public int? Type { get; set; }

        public bool? LiquidActive { get; set; }

        public byte[] SSMA_TimeStamp { get; set; }

        public int? KategorieID1 { get; set; }

        public int? KategorieID2 { get; set; }

        public int? KategorieID3 { get; set; }

        public int? KategorieID4 { get; set; }

        public int? KategorieID5 { get; set; }

        /// <summary>The TerminID of the split main order of a split part, else null.</summary>
        public int? SplittID { get; set; }

        public Adresse Adresse => GetEntity<Adresse>(EmpfAdresseID);

        /// <summary>
        /// A null Type maps to the enum value 0.
        /// </summary>
        public AuswertungBuchungType TypeEnum => (AuswertungBuchungType)Type.GetValueOrDefault();

        public Konto Konto
        {
            get => GetEntity(KontoID, _konto);
            // Keeps the object and KontoID in step; assigning null clears both.
            set
            {
                _konto = value;
                KontoID = value?.KontoID;
            }
        }

        public Konto GegenKonto
        {
            get => GetEntity(GegenkontoID, _gegenKonto);
            set
            {
                _gegenKonto = value;
                GegenkontoID = value?.KontoID;
            }
        }

        public Kategorie Kategorie1 { get => GetKategorie(0, KategorieID1); set => KategorieID1 = SetKategorie(0, value); }

        public Kategorie Kategorie2 { get => GetKategorie(1, KategorieID2); set => KategorieID2 = SetKategorie(1, value); }

        public Kategorie Kategorie3 { get => GetKategorie(2, KategorieID3); set => KategorieID3 = SetKategorie(2, value); }

        public Kategorie Kategorie4 { get => GetKategorie(3, KategorieID4); set => KategorieID4 = SetKategorie(3, value); }

        public Kategorie Kategorie5 { get => GetKategorie(4, KategorieID5); set => KategorieID5 = SetKategorie(4, value); }

        public string Kategorie1Name => Kategorie1?.Kategoriename ?? "Keine";

        public string Kategorie2Name => Kategorie2?.Kategoriename ?? "Keine";

        public string Kategorie3Name => Kategorie3?.Kategoriename ?? "Keine";

        public string Kategorie4Name => Kategorie4?.Kategoriename ?? "Keine";

        public string Kategorie5Name => Kategorie5?.Kategoriename ?? "Keine";

        /// <summary>The split main order of a split part; setting it makes this order its part.</summary>
        public Termin HauptSplittTermin
        {
            // Reads through SplittID, so changing SplittID directly bypasses the cached main
            // order.
            get => GetEntity(SplittID, _hauptSplittTermin);
            set
            {
                _hauptSplittTermin = value;
                SplittID = value?.TerminID;
            }
        }

        /// <summary>The split parts of a split main order.</summary>
        public ICollection<Termin> SplittTerminSet => GetSet<Termin>(t => t.SplittID == TerminID);

        public Termin HauptSplit => HauptSplittTermin;

        public IEnumerable<Termin> SplitSet => SplittTerminSet;

        public static void PreloadDataAndAllNavigationSets(IUnitOfWork uow)
        {
            uow.GetRepository<Termin>().GetAll();
        }

        /// <summary>An active, not finished order that is not a split part (those come with their main order).</summary>
        public static bool UseTerminInPrognose(Termin termin)
        {
            // Ende is compared by date, so an order ending today still counts; NaechsteAusfuehrung
            // must be set because GetAusfuehrung reads its Value.
            return termin != null && termin.Aktiv == true && !termin.IsDeleted && !termin.IsDeletedNotYetSaved
                   && termin.SplittID == null && termin.NaechsteAusfuehrung.HasValue
                   && (termin.Ende == null || termin.Ende.Value.Date >= DateTime.Today);
        }

        /// <summary>Works out the executions from the next one up to the date (safe to call from several threads).</summary>
        public void UpdateToEnd(DateTime until)
        {
            // Built locally and published only at the end, so concurrent readers never see a
            // partial result.
            var ausfuehrungen = new List<IAuswertungBuchung>();
            // The earlier of Ende and until, both as dates; for example, Ende on the 10th and
            // until at month end gives the 10th.
            var bis = Ende.HasValue && Ende.Value.Date < until.Date ? Ende.Value.Date : until.Date;
            // The split parts are fetched once and reused for every date.
            var splitts = SplittTerminSet;
            // n counts interval steps from the first execution; with no NaechsteAusfuehrung the
            // loop never runs and the list stays empty.
            for (var n = 0; NaechsteAusfuehrung.HasValue; n++)
            {
                var datum = GetAusfuehrung(n);
                // Stops past the end date, or after the first date when Turnus is 0 or null.
                // Example: every 3 months from 15 Jan, until 30 Jun gives 15 Jan and 15 Apr; 15
                // Jul breaks the loop.
                if (datum > bis || (n > 0 && Turnus.GetValueOrDefault() == 0))
                {
                    break;
                }
                ausfuehrungen.Add(CreateAusfuehrung(this, Konto, GegenKonto, Betrag, datum, false));
                // Each split part gets a row on the same date, with its own amount but the main
                // order's accounts.
                ausfuehrungen.AddRange(splitts.Select(s => CreateAusfuehrung(s, Konto, GegenKonto, s.Betrag, datum, false)));
                // For a transfer, the counter row swaps the accounts and negates the amount. For
                // example, -200 from account A appears as +200 on account B; a null Betrag stays
                // null.
                if (GegenKonto != null)
                {
                    ausfuehrungen.Add(CreateAusfuehrung(this, GegenKonto, Konto, -Betrag, datum, true));
                }
            }
            lock (_ausfuehrungenLock)
            {
                _ausfuehrungen = ausfuehrungen;
            }
        }

        /// <summary>The worked-out executions up to the date, in date order; split parts follow their main row.</summary>
        public IEnumerable<IAuswertungBuchung> BuchungenFuerPrognose(DateTime until)
        {
            lock (_ausfuehrungenLock)
            {
                // Filters and copies inside the lock, so the caller enumerates a snapshot that a
                // later UpdateToEnd cannot change.
                return _ausfuehrungen.Where(b => b.Valuta.Date <= until.Date).ToList();
            }
        }

        /// <summary>
        /// Computed from the first execution rather than by adding repeatedly, so month ends don't
        /// drift: 31 Jan plus 1 month gives 29 Feb 2024, and plus 2 months gives 31 Mar.
        /// </summary>
        private DateTime GetAusfuehrung(int n)
        {
            var erste = NaechsteAusfuehrung.Value.Date;
            // Total number of steps: Turnus 2 in week mode with n = 3 gives 6 weeks, which is 42
            // days.
            var turnus = Turnus.GetValueOrDefault() * n;
            return WocheMonat == true ? erste.AddDays(7 * turnus) : erste.AddMonths(turnus);
        }

        /// <summary>Copies all column values, the key and the time stamp too, onto the target.</summary>
        public void CopyTo(Termin target)
        {
            var info = EntityTypeInfo.Get(typeof(Termin));
            info.WriteValues(target, info.ReadValues(this));
        }

        /// <summary>Sets the payee, cut to the column's length.</summary>
        public void SetEmpfaengerSafe(string empfaenger)
        {
            // Null and short values pass through unchanged.
            Empfaenger = empfaenger != null && empfaenger.Length > EmpfaengerLaenge ? empfaenger.Substring(0, EmpfaengerLaenge) : empfaenger;
        }

        /// <summary>
        /// quelle supplies the categories and purpose text (falling back to the main order's
        /// purpose), while the payee and the Termin reference always come from the main order.
        /// Split rows get the main order's TerminID as SplittID.
        /// </summary>
        private IAuswertungBuchung CreateAusfuehrung(Termin quelle, Konto konto, Konto gegenKonto, decimal? betrag, DateTime datum, bool gegenbuchung)
        {
            // For a counter row quelle is the main order, and only the first category is replaced.
            var kategorien = new[] { quelle.Kategorie1, quelle.Kategorie2, quelle.Kategorie3, quelle.Kategorie4, quelle.Kategorie5 };
            return new AuswertungBuchung
            {
                Termin = this,
                SplittID = ReferenceEquals(quelle, this) ? (int?)null : TerminID,
                Buchungstyp = 3,
                Valuta = datum,
                Buchungsdatum = datum,
                Betrag = betrag,
                BetragHauswaehrung = GetBetragHauswaehrung(konto, betrag.GetValueOrDefault(), datum),
                Verwendungszweck = quelle.Verwendungszweck ?? Verwendungszweck,
                Empfaenger = Empfaenger,
                Konto = konto,
                KontoID = konto?.KontoID,
                GegenKonto = gegenKonto,
                GegenkontoID = gegenKonto?.KontoID,
                IstAutomatischeGegenbuchung = gegenbuchung,
                Kategorie1 = gegenbuchung ? KategorieAutomatischeGegenbuchung : kategorien[0],
                Kategorie2 = kategorien[1],
                Kategorie3 = kategorien[2],
                Kategorie4 = kategorien[3],
                Kategorie5 = kategorien[4],
                PrognoseType = PrognoseBuchungType.TerminDauerauftrag
            };
        }

        /// <summary>
        /// Returns the amount unchanged when the account has no currency, its currency is the home
        /// currency, or no calculator is resolved; otherwise it converts at the execution date.
        /// </summary>
        private static decimal GetBetragHauswaehrung(Konto konto, decimal betrag, DateTime datum)
        {
            var calculator = DataProviderContainer.Resolve<IWaehrungsCalculator>();
            return konto?.Waehrung == null || konto.Waehrung.HausWaehrung == true || calculator == null
                ? betrag
                : calculator.ConvertFremdwaehrungToHauswaehrung(betrag, datum, konto.Waehrung);
        }
        /// <summary>
        /// Passes the cached object only when its ID matches, so a changed KategorieIDn is never
        /// answered with a stale category.
        /// </summary>
        private Kategorie GetKategorie(int slot, int? id)
        {
            return GetEntity(id, _kategorien[slot]?.KategorieID == id ? _kategorien[slot] : null);
        }

        /// <summary>
        /// Stores the object for GetKategorie and returns its ID for the caller to assign; null
        /// clears both.
        /// </summary>
        private int? SetKategorie(int slot, Kategorie kategorie)
        {
            _kategorien[slot] = kategorie;
            return kategorie?.KategorieID;
        }
    }
}
