/*
 * Holds IAuswertungBuchung entries together with, for each IPrognoseKonto, a date up to which its
 * cached data counts as valid. Store clears that Konto's entries of the given PrognoseType, can
 * also drop automatic Gegenbuchungen that touch those Konten, records the date, and appends the
 * new entries. GetCachedData answers only when every requested Konto is valid for the date and
 * throws otherwise. Invalidate empties both collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.Prognose
{
    public class WorkerCache : IWorkerCache
    {
        private readonly List<IAuswertungBuchung> _buchungen;

        /// <summary>
        /// Keys are the Konto objects themselves, so lookups rely on their equality rather than on
        /// KontoID.
        /// </summary>
        private readonly Dictionary<IPrognoseKonto, DateTime> _validData;

        private void RemoveBuchungenForKonto(IPrognoseKonto konto, PrognoseBuchungType prognoseType)
        {
            // Matching is by KontoID, and a null Konto on both sides also matches.
            _buchungen.RemoveAll(pBuchung => pBuchung.Konto?.KontoID == konto?.KontoID && pBuchung.PrognoseType == prognoseType);
        }

        private void RemoveAutomatischeGegenbuchungen(IList<IPrognoseKonto> konten, PrognoseBuchungType prognoseTypeAutomatischeGegenbuchung)
        {
            if (prognoseTypeAutomatischeGegenbuchung == PrognoseBuchungType.None)
            {
                return;
            }
            // Only entries flagged as automatic and of the given type are removed, and only when
            // either their Konto or their GegenKonto is among the stored Konten.
            _buchungen.RemoveAll(pBuchung => pBuchung.IstAutomatischeGegenbuchung && pBuchung.PrognoseType == prognoseTypeAutomatischeGegenbuchung && (konten.Contains(pBuchung.Konto) || konten.Contains(pBuchung.GegenKonto)));
        }

        public WorkerCache()
        {
            _validData = new Dictionary<IPrognoseKonto, DateTime>();
            _buchungen = new List<IAuswertungBuchung>();
        }

        public void Store(IList<IAuswertungBuchung> buchungen, IEnumerable<IPrognoseKonto> konten, DateTime validUntil, PrognoseBuchungType prognoseType, PrognoseBuchungType prognoseTypeAutomatischeGegenbuchung = PrognoseBuchungType.None)
        {
            // The sequence is materialised once because it is walked here and again in
            // RemoveAutomatischeGegenbuchungen.
            List<IPrognoseKonto> kontenList = konten.ToList();
            foreach (IPrognoseKonto konto in kontenList)
            {
                RemoveBuchungenForKonto(konto, prognoseType);
                // Any earlier date is overwritten, so storing with an earlier validUntil shortens
                // the validity.
                _validData[konto] = validUntil;
            }
            RemoveAutomatischeGegenbuchungen(kontenList, prognoseTypeAutomatischeGegenbuchung);
            if (buchungen != null)
            {
                // Null entries are dropped, so the filters that run later can dereference every
                // entry.
                _buchungen.AddRange(buchungen.Where((IAuswertungBuchung b) => b != null));
            }
        }

        public IEnumerable<IAuswertungBuchung> GetCachedData(IList<IPrognoseKonto> konten, DateTime validUntil)
        {
            if (!IsValid(konten, validUntil))
            {
                throw new CacheDataInvalidException();
            }

            // The filter is lazy, so Store or Invalidate calls made before the caller enumerates
            // the result change what it yields.
            return _buchungen.Where(delegate(IAuswertungBuchung buchung)
            {
                // Entries without a Konto, or with KontoID 0, pass for any request; all other
                // entries must belong to one of the requested Konten.
                if (buchung.Konto != null && buchung.KontoID != 0 && !konten.Contains(buchung.Konto))
                {
                    return false;
                }

                return buchung.Valuta.Date <= validUntil;
            });
        }

        public bool IsValid(IList<IPrognoseKonto> konten, DateTime validUntil)
        {
            // An empty list counts as valid, because All returns true.
            return konten.All((IPrognoseKonto konto) => IsValid(konto, validUntil));
        }

        public virtual bool IsValid(IPrognoseKonto konto, DateTime validUntil)
        {
            DateTime value;
            if (!_validData.TryGetValue(konto, out value))
            {
                return false;
            }
            // Only calendar days are compared: a date stored for day D at 08:00 is valid for a
            // request on day D at 18:00, but not for one on day D+1.
            return value.Date >= validUntil.Date;
        }

        public bool AnyDataAvailable => _validData.Any();

        public void Invalidate()
        {
            _buchungen.Clear();
            _validData.Clear();
        }
    }
}
