using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.WertpapierHelper
{
    /// <summary>
    /// The prices of the securities for a run of the depot booking list, and the running value of each
    /// security of the depot being computed.
    /// </summary>
    public class WertpapierKursCache
    {
        private readonly Dictionary<int, List<Kur>> _kurse = new Dictionary<int, List<Kur>>();
        private readonly Dictionary<int, Wertpapier> _wertpapiere = new Dictionary<int, Wertpapier>();
        private readonly Dictionary<int, WertpapierCacheItem> _items = new Dictionary<int, WertpapierCacheItem>();

        public IUnitOfWork UnitOfWork { get; set; }

        public IEnumerable<WertpapierCacheItem> Wertpapiere => _items.Values;

        public void Reset()
        {
            _kurse.Clear();
            _wertpapiere.Clear();
            _items.Clear();
        }

        /// <summary>Loads the prices up to the last day (earlier ones stay valid later) and the securities.</summary>
        public void Initialize(DateTime von, DateTime bis)
        {
            Reset();
            foreach (var gruppe in UnitOfWork.GetRepository<Kur>().Where(k => k.Datum.HasValue && k.Datum.Value.Date <= bis.Date).GroupBy(k => k.WertpapierID))
            {
                _kurse[gruppe.Key] = gruppe.OrderBy(k => k.Datum).ToList();
            }
            foreach (var wertpapier in UnitOfWork.GetRepository<Wertpapier>())
            {
                _wertpapiere[wertpapier.WertpapierID] = wertpapier;
            }
        }

        public void ResetWertpapiere()
        {
            _items.Clear();
        }

        /// <summary>Gives the item of the security, made when missing; true when it was there.</summary>
        public bool GetWertpapier(int wertpapierId, out WertpapierCacheItem item)
        {
            if (_items.TryGetValue(wertpapierId, out item))
            {
                return true;
            }
            item = new WertpapierCacheItem();
            _items[wertpapierId] = item;
            return false;
        }

        /// <summary>Sets each item's market value on the day: holding times the price valid that day (else the
        /// last order's price) divided by the price divisor, converted to the home currency.</summary>
        public void BerechneDepotWert(DateTime tag)
        {
            var waehrungsCache = DataProviderContainer.Resolve<IWaehrungsCache>();
            foreach (var eintrag in _items)
            {
                var item = eintrag.Value;
                var kurs = item.OrderKaufKurs;
                if (_kurse.TryGetValue(eintrag.Key, out var kurse))
                {
                    var gueltig = kurse.LastOrDefault(k => k.Datum.Value.Date <= tag.Date);
                    if (gueltig?.Kurs != null)
                    {
                        kurs = gueltig.Kurs.Value;
                    }
                }
                _wertpapiere.TryGetValue(eintrag.Key, out var wertpapier);
                var kursfaktor = wertpapier?.Kursfaktor ?? 1;
                var wert = item.Bestand * kurs / (kursfaktor < 1 ? 1 : kursfaktor);
                if (waehrungsCache != null && wertpapier != null)
                {
                    var devisenKurs = waehrungsCache.GetKursValueByDate(waehrungsCache.WaehrungByKuerzel(wertpapier.Waehrung), tag);
                    if (devisenKurs != 0)
                    {
                        wert /= devisenKurs;
                    }
                }
                item.Kurswert = wert;
            }
        }

        /// <summary>Day roll-over: the current values become the previous ones.</summary>
        public void Bereinigen()
        {
            foreach (var item in _items.Values)
            {
                item.OldKaufWert = item.Kaufwert;
                item.OldKursWert = item.Kurswert;
            }
        }
    }
}
