using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A scheduled payment or standing order; its executions are worked out up to a date for the forecast.</summary>
    public class Termin : PocoBase
    {
        private readonly object _ausfuehrungenLock = new object();
        private List<IAuswertungBuchung> _ausfuehrungen = new List<IAuswertungBuchung>();
        private Konto _konto;
        private Konto _gegenKonto;
        private Termin _hauptSplittTermin;

        public event Action<Termin> TerminPrognoseChanged;

        /// <summary>The category shown on the mirrored counter rows of transfers.</summary>
        public static Kategorie KategorieAutomatischeGegenbuchung { get; } = new Kategorie { BaumID = -1, KategorieID = -3, Kategoriename = "Automatische Gegenbuchung" };

        public int TerminID { get; set; }

        public int? KontoID { get; set; }

        public int? GegenkontoID { get; set; }

        public decimal? Betrag { get; set; }

        public string Verwendungszweck { get; set; }

        public string Empfaenger { get; set; }

        public int? KategorieID1 { get; set; }

        public int? KategorieID2 { get; set; }

        public int? KategorieID3 { get; set; }

        public int? KategorieID4 { get; set; }

        public int? KategorieID5 { get; set; }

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

        public int Type { get; set; }

        public int? HauptSplittTerminID { get; set; }

        public AuswertungBuchungType TypeEnum => (AuswertungBuchungType)Type;

        public Konto Konto
        {
            get => GetEntity(KontoID, _konto);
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

        /// <summary>The split main order of a split part, or null.</summary>
        public Termin HauptSplittTermin
        {
            get => GetEntity(HauptSplittTerminID, _hauptSplittTermin);
            set
            {
                _hauptSplittTermin = value;
                HauptSplittTerminID = value?.TerminID;
            }
        }

        public IList<Termin> SplittTerminSet => GetSet<Termin>(t => t.HauptSplittTerminID == TerminID);

        /// <summary>An active, not finished order that is not a split part (those come with their main order).</summary>
        public static bool UseTerminInPrognose(Termin termin)
        {
            return termin != null && termin.Aktiv == true && !termin.IsDeleted && !termin.IsDeletedNotYetSaved
                   && termin.HauptSplittTerminID == null && termin.NaechsteAusfuehrung.HasValue
                   && (termin.Ende == null || termin.Ende.Value.Date >= DateTime.Today);
        }

        /// <summary>Works out the executions from the next one up to the date (safe to call from several threads).</summary>
        public void UpdateToEnd(DateTime until)
        {
            var ausfuehrungen = new List<IAuswertungBuchung>();
            var bis = Ende.HasValue && Ende.Value.Date < until.Date ? Ende.Value.Date : until.Date;
            var splitts = SplittTerminSet;
            for (var n = 0; NaechsteAusfuehrung.HasValue; n++)
            {
                var datum = GetAusfuehrung(n);
                if (datum > bis || (n > 0 && Turnus.GetValueOrDefault() == 0))
                {
                    break;
                }
                ausfuehrungen.Add(CreateAusfuehrung(this, Konto, GegenKonto, Betrag, datum, false));
                ausfuehrungen.AddRange(splitts.Select(s => CreateAusfuehrung(s, Konto, GegenKonto, s.Betrag, datum, false)));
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
                return _ausfuehrungen.Where(b => b.Valuta.Date <= until.Date).ToList();
            }
        }

        private DateTime GetAusfuehrung(int n)
        {
            var erste = NaechsteAusfuehrung.Value.Date;
            var turnus = Turnus.GetValueOrDefault() * n;
            return WocheMonat == true ? erste.AddDays(7 * turnus) : erste.AddMonths(turnus);
        }

        private IAuswertungBuchung CreateAusfuehrung(Termin quelle, Konto konto, Konto gegenKonto, decimal? betrag, DateTime datum, bool gegenbuchung)
        {
            var kategorien = new[] { quelle.KategorieID1, quelle.KategorieID2, quelle.KategorieID3, quelle.KategorieID4, quelle.KategorieID5 }
                .Select(id => id.HasValue ? GetEntity<Kategorie>(id) : null).ToArray();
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

        private static decimal GetBetragHauswaehrung(Konto konto, decimal betrag, DateTime datum)
        {
            var calculator = DataProviderContainer.Resolve<IWaehrungsCalculator>();
            return konto?.Waehrung == null || konto.Waehrung.HausWaehrung == true || calculator == null
                ? betrag
                : calculator.ConvertFremdwaehrungToHauswaehrung(betrag, datum, konto.Waehrung);
        }
    }
}
