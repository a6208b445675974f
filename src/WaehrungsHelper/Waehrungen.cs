/*
 * Keeps an in-memory cache of currencies, each wrapped in a WaehrungExt that holds its exchange
 * rates sorted by date. Rates are not read up front: BulkLoad stores only a per-currency count,
 * and the first access through CheckInit raises LoadKursDatenEvent so a handler can supply the
 * rates. Every public method that reads or changes rates calls CheckInit first, so that loaded
 * data never overwrites rates added or deleted in the cache. After each change, the Tendenz flags
 * of the neighbouring rates are recomputed, and the newest rate is copied into Waehrung.Kurs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Classes.Extensions;
using Rendazo.Utils.Interfaces;

namespace Rendazo.DalraNex.Services.WaehrungsHelper
{
    [DebuggerDisplay("{Count} Waehrungen im Cache")]
    internal class Waehrungen
    {
        /// <summary>
        /// Raised lazily from WaehrungExt.CheckInit, at most once per currency until that currency
        /// is cleared; a handler fills LoadKursDatenArgs.Daten with the rates.
        /// </summary>
        public event LoadKursDaten LoadKursDatenEvent;

        private readonly List<WaehrungExt> _waehrungen;

        public Waehrungen()
        {
            _waehrungen = new List<WaehrungExt>();
        }

        public int Count => _waehrungen.Count;

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public WaehrungExt Add(Waehrung waehrung)
        {
            // A currency added this way starts with a count of zero, so CheckInit will never ask
            // the event handler for its rates.
            var ext = new WaehrungExt(waehrung, 0);
            _waehrungen.Add(ext);
            return ext;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void Add(WaehrungKur kurs)
        {
            var ext = GetExt(kurs.Waehrung);
            if (ext != null)
            {
                // Loading must happen before inserting: if it ran afterwards, CheckInit would
                // Clear() the list and drop this rate.
                ext.CheckInit(LoadKursDatenEvent);
                ext.Add(kurs);
            }
        }

        public int AnzahlKurse()
        {
            return _waehrungen.Sum(ext => ext.AnzahlKurse);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public int AnzahlKurse(Waehrung waehrung)
        {
            var ext = GetExt(waehrung);
            return ext?.AnzahlKurse ?? 0;
        }

        public void Clear()
        {
            foreach (var waehrung in _waehrungen)
            {
                waehrung.Clear();
            }
            _waehrungen.Clear();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        private WaehrungExt GetExt(Waehrung waehrung)
        {
            // Matches by WaehrungID, not by reference, so any Waehrung instance with the same ID
            // finds the cached entry; returns null if no entry has that ID.
            return _waehrungen.FirstOrDefault(ext => ext.Waehrung.WaehrungID == waehrung.WaehrungID);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void UpdateKursInWaehrung(Waehrung waehrung)
        {
            var ext = GetExt(waehrung);
            ext?.UpdateKursInWaehrung();
        }

        public IEnumerable<Waehrung> ListeWaehrungen => _waehrungen.Select(ext => ext.Waehrung);

        /// <summary>
        /// Uses the stored count, which BulkLoad sets from the database, so currencies qualify even
        /// before their rates are loaded.
        /// </summary>
        public IEnumerable<Waehrung> WaehrungenMitKursen => _waehrungen.Where(ext => ext.AnzahlKurse > 0).Select(ext => ext.Waehrung);

        public IEnumerable<Waehrung> WaehrungenMitKursenInklHauswaehrung
        {
            get
            {
                var lst = WaehrungenMitKursen.ToList();
                var haus = Hauswaehrung;
                if (haus != null && !lst.Contains(haus))
                {
                    lst.Add(haus);
                }
                return lst;
            }
        }

        /// <summary>
        /// Only a HausWaehrung value of true selects a currency; if several are flagged, the first
        /// in insertion order wins.
        /// </summary>
        public Waehrung Hauswaehrung => ListeWaehrungen.FirstOrDefault(waehrung => waehrung.HausWaehrung == true);

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public Waehrung WaehrungBySymbol(string symbol)
        {
            return ListeWaehrungen.FirstOrDefault(waehrung => waehrung.Symbol == symbol);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public Waehrung WaehrungByKuerzel(string kuerzel)
        {
            return ListeWaehrungen.FirstOrDefault(waehrung => waehrung.Kuerzel == kuerzel);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public IEnumerable<WaehrungKur> KurseZurWaehrung(Waehrung waehrung, DateTime grenztag, bool forceUpdateTendenz = false)
        {
            var ext = GetExt(waehrung);
            if (ext == null)
            {
                return null;
            }
            ext.CheckInit(LoadKursDatenEvent, forceUpdateTendenz);
            // The filter is lazy and reads the live sorted list. A rate dated exactly on the EWU
            // date is included even when it lies before grenztag.
            return ext.Kurse.Where(kurs => (kurs.Datum >= grenztag || (waehrung.EWU == true && kurs.Datum == waehrung.EWUSeit)));
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public WaehrungKur GetKursByDate(Waehrung waehrung, DateTime datum, bool exactDate)
        {
            var ext = GetExt(waehrung);
            if (ext == null)
            {
                return null;
            }
            ext.CheckInit(LoadKursDatenEvent);
            return ext.FindKurs(datum, exactDate);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void BulkLoad(IQueryable<Waehrung> waehrungen, List<KursAnzahl> kursAnzahl)
        {
            foreach (var waehrung in waehrungen)
            {
                // Currencies missing from kursAnzahl get a count of zero and are then never
                // loaded. Entries are appended without checking for IDs already in the cache.
                var anzahl = kursAnzahl.FirstOrDefault(ka => ka.WaehrungId == waehrung.WaehrungID);
                var ext = new WaehrungExt(waehrung, anzahl?.Anzahl ?? 0);
                _waehrungen.Add(ext);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void DeleteKurse(IEnumerable<WaehrungKur> kurse)
        {
            var kursList = kurse.ToList();
            // Rates are grouped by their Waehrung object. The private overload then resolves each
            // group to its cached entry by WaehrungID.
            foreach (var waehrung in kursList.Select(kurs => kurs.Waehrung).Distinct())
            {
                // Local copy so the lambda below captures this iteration's currency.
                var waehrungLocal = waehrung;
                var waehrungsKurse = kursList.Where(kurs => kurs.Waehrung == waehrungLocal).ToList();
                if (waehrungsKurse.Any())
                {
                    DeleteKurse(waehrung, waehrungsKurse);
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        private void DeleteKurse(Waehrung waehrung, IEnumerable<WaehrungKur> kurse)
        {
            var ext = GetExt(waehrung);
            if (ext == null)
            {
                return;
            }
            // Loads first so that the rates to delete exist in the list. DeleteKurs throws
            // KursNotFoundException for a rate it cannot find, which aborts the remaining
            // deletions.
            ext.CheckInit(LoadKursDatenEvent);
            foreach (var kurs in kurse)
            {
                ext.DeleteKurs(kurs);
            }
            // Refreshes Waehrung.Kurs from the newest remaining rate, since deleting the latest
            // rate changes it.
            UpdateKursInWaehrung(waehrung);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public DateTime KursGueltigBis(WaehrungKur kurs)
        {
            // Returns MaxValue when the currency is unknown or the rate has no successor, meaning
            // it is open-ended.
            var result = DateTime.MaxValue;
            var ext = GetExt(kurs.Waehrung);
            if (ext == null)
            {
                return result;
            }
            ext.CheckInit(LoadKursDatenEvent);
            var nachfolger = ext.NaechsterKurs(kurs);
            if (nachfolger?.Datum != null)
            {
                // A rate is valid up to the day before the next one; for example, a successor
                // dated day 10 gives day 9.
                result = nachfolger.Datum.Value.AddDays(-1);
            }
            return result;
        }
    }

    /// <summary>
    /// Orders rates by date only, so two rates on the same day compare as equal. A null rate or a
    /// missing date sorts as DateTime.MinValue, before every real date.
    /// </summary>
    internal class KursDatumComparer : IComparer<WaehrungKur>
    {
        public int Compare(WaehrungKur x, WaehrungKur y)
        {
            var xDatum = x?.Datum ?? DateTime.MinValue;
            var yDatum = y?.Datum ?? DateTime.MinValue;
            return DateTime.Compare(xDatum, yDatum);
        }
    }

    /// <summary>
    /// Holds one currency's rates, the count of rates known to exist (which can be larger than
    /// Kurse.Count before loading), and whether the lazy load has run.
    /// </summary>
    [DebuggerDisplay("{Waehrung.Bezeichnung} Anzahl {AnzahlKurse} Count {Kurse.Count} Initialized {Initialized}")]
    internal class WaehrungExt
    {
        internal WaehrungExt(Waehrung waehrung, int anzahl)
        {
            Waehrung = waehrung;
            Kurse = new RendazoSortedList<WaehrungKur>(Duplicates.None, new KursDatumComparer());
            AnzahlKurse = anzahl;
            Initialized = false;
        }

        internal bool Initialized { get; private set; }

        internal Waehrung Waehrung { get; private set; }

        internal IRendazoSortedList<WaehrungKur> Kurse { get; private set; }

        internal int AnzahlKurse { get; private set; }

        internal WaehrungKur FindKurs(DateTime datum, bool exactDate)
        {
            if (Kurse.Count == 0)
            {
                return null;
            }
            // The lookup object carries only the date, time stripped, so finding it depends on the
            // list comparing by KursDatumComparer.
            var suchkurs = new WaehrungKur { Datum = datum.Date };
            var idx = Kurse.IndexOf(suchkurs);
            if (idx >= 0)
            {
                return Kurse[idx];
            }
            // With exactDate, a day without its own rate yields null rather than an earlier one.
            if (exactDate)
            {
                return null;
            }
            // For a currency with an EWU date, a lookup after that date first tries the rate
            // stored exactly on the EWU date before falling back to the latest rate before the
            // requested date.
            if (Waehrung.EWU == true && Waehrung.EWUSeit != null && datum > Waehrung.EWUSeit)
            {
                suchkurs.Datum = Waehrung.EWUSeit.Value.Date;
                var ewuIdx = Kurse.IndexOf(suchkurs);
                if (ewuIdx >= 0)
                {
                    return Kurse[ewuIdx];
                }
            }
            idx = ~idx; // idx ist negiere Position, an der Kurs einsortiert werden würde
            idx--; // idx verweist auf Kurs vor der Position, wäre idx<0 noch auf Position 0
            // A date before the first rate gives ~0 - 1 = -1 and is clamped to index 0, so the
            // earliest rate is returned even though it lies after the requested date. Example with
            // rates on days 1, 5 and 10: a lookup for day 7 has insertion point 2, so idx becomes
            // 1 and the rate of day 5 is returned.
            if (idx < 0)
            {
                idx = 0;
            }
            return Kurse[idx];
        }

        internal void UpdateKursInWaehrung()
        {
            if (Kurse.Count > 0)
            {
                // The last element is the latest date under KursDatumComparer. With no rates,
                // Waehrung.Kurs is left unchanged.
                Waehrung.Kurs = Kurse[Kurse.Count - 1].Kurs;
            }
        }

        /// <summary>
        /// Resetting Initialized lets the next CheckInit load the rates again, as long as
        /// AnzahlKurse is above zero at that point.
        /// </summary>
        internal void Clear()
        {
            Kurse.Clear();
            AnzahlKurse = 0;
            Initialized = false;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        internal void Add(WaehrungKur kurs)
        {
            var idx = AddKurs(kurs);
            UpdateTendenz(idx);
            UpdateKursInWaehrung();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        internal void DeleteKurs(WaehrungKur kurs)
        {
            var idx = Kurse.IndexOf(kurs);
            // After removal, index idx holds the former successor, so UpdateTendenz(idx)
            // recomputes it against its new predecessor.
            if (idx >= 0 && Kurse.Remove(kurs))
            {
                AnzahlKurse--;
                UpdateTendenz(idx);
                return;
            }
            throw new KursNotFoundException(string.Format(CultureInfo.InvariantCulture, "Fehler beim Löschen: Kurs vom {0} zur Währung {1} ({2}) nicht gefunden.", kurs.Datum, Waehrung.Bezeichnung, Waehrung.Symbol));
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        private int AddKurs(WaehrungKur kurs)
        {
            // A rate already in the list is neither counted nor inserted again, and 0 is returned
            // as the index.
            if (Kurse.Contains(kurs))
            {
                return 0;
            }
            AnzahlKurse++;
            return Kurse.Add(kurs);
        }

        internal void CheckInit(LoadKursDaten loadKursDatenEvent, bool forceUpdateTendenz = false)
        {
            if (!Initialized)
            {
                // Nothing is requested when the count is zero, and the entry is still marked
                // initialized. If the handler leaves Daten null, the cached rates are kept.
                if (loadKursDatenEvent != null && AnzahlKurse > 0)
                {
                    var args = new LoadKursDatenArgs { Waehrung = Waehrung, Daten = null };
                    loadKursDatenEvent.Invoke(this, args);
                    if (args.Daten != null)
                    {
                        // Clear resets AnzahlKurse, which AddKurs then rebuilds from the delivered
                        // rates. Clear also resets Initialized, which is set back to true below.
                        Clear();
                        foreach (var kurs in args.Daten)
                        {
                            AddKurs(kurs);
                        }
                        UpdateTendenz();
                    }
                }
                Initialized = true;
            }

            if (forceUpdateTendenz)
            {
                UpdateTendenz();
            }
        }

        private void UpdateTendenz(int idx)
        {
            // Covers the changed position and its two neighbours: the element at idx gets compared
            // to idx - 1, and idx + 1 gets compared to idx.
            UpdateTendenz(idx - 1, idx + 1);
        }

        private void UpdateTendenz()
        {
            UpdateTendenz(0, Kurse.Count - 1);
        }

        private void UpdateTendenz(int startIdx, int endeIdx)
        {
            var count = Kurse.Count;
            if (count == 0)
            {
                return;
            }
            // Out-of-range bounds are clamped, so callers may pass idx - 1 = -1 or idx + 1 =
            // Count.
            if (startIdx < 0)
            {
                startIdx = 0;
            }
            if (endeIdx >= count)
            {
                endeIdx = count - 1;
            }
            var letzterKurs = Kurse[startIdx];
            if (startIdx == 0)
            {
                // The earliest rate has no predecessor and is always flagged Gleich.
                letzterKurs.Tendenz = KursTendenz.Gleich;
                if (count == 1)
                {
                    return;
                }
            }
            // The rate at startIdx serves only as the comparison base and keeps its flag, except
            // at position 0. For example, UpdateTendenz(3) recomputes positions 3 and 4.
            startIdx++;
            for (var i = startIdx; i <= endeIdx; i++)
            {
                var aktuellerKurs = Kurse[i];
                SetTendenz(letzterKurs, aktuellerKurs);
                letzterKurs = aktuellerKurs;
            }
        }

        private void SetTendenz(WaehrungKur letzterKurs, WaehrungKur aktuellerKurs)
        {
            // Both values pass through DoRound(6) before comparing, so differences that vanish
            // under it count as Gleich.
            var kursLetzter = letzterKurs.Kurs.DoRound(6);
            var kursAktuell = aktuellerKurs.Kurs.DoRound(6);
            if (kursAktuell == kursLetzter)
            {
                aktuellerKurs.Tendenz = KursTendenz.Gleich;
                return;
            }
            if (kursAktuell > kursLetzter)
            {
                aktuellerKurs.Tendenz = KursTendenz.Hoch;
                return;
            }
            if (kursAktuell < kursLetzter)
            {
                aktuellerKurs.Tendenz = KursTendenz.Runter;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        internal WaehrungKur NaechsterKurs(WaehrungKur kurs)
        {
            var idx = Kurse.IndexOf(kurs);
            // Returns null for the last rate and for a rate whose date is not in the list.
            if (idx < 0 || idx >= Kurse.Count - 1)
            {
                return null;
            }
            return Kurse[idx + 1];
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        internal WaehrungKur VorherigerKurs(WaehrungKur kurs)
        {
            var idx = Kurse.IndexOf(kurs);
            // Returns null for the first rate, or when no rate in the list has that date.
            if (idx <= 0)
            {
                return null;
            }
            return Kurse[idx - 1];
        }
    }
}
