/*
 * Shared base for forecast workers that list pending bookings of one PrognoseBuchungType.
 * UpdateData asks the subclass's FilterData for each account and stores the combined list in
 * WorkerCache. PrepareData later turns such a list into PrognoseBuchung rows, either flat or under
 * one summary parent whose amounts accumulate its children's. Split parts, meaning bookings with a
 * SplittID, are linked to their split parent by ID in a second pass. That parent must therefore
 * appear among the non-split rows of the same call. Deletions in the Buchung repository invalidate
 * the cache through the registered handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services.Prognose
{
    public abstract class PrognoseWorkerErwartetUndVorgemerktBase : PrognoseWorker
    {
        protected override void UpdateData(IList<IPrognoseKonto> konten, DateTime untilDate, IEnumerable<IPrognoseBuchung> collectedBuchungen)
        {
            // The caller's untilDate is not passed on; FilterData receives DateUtils.SqlCeMaxDate,
            // so each subclass applies its own upper bound.
            var until = DateUtils.SqlCeMaxDate;

            var buchungen = new List<IAuswertungBuchung>();

            foreach (var konto in konten)
            {
                buchungen.AddRange(FilterData(konto, until));
            }

            // The stored list is grouped by account in the order of konten, and each account's
            // part is sorted by its FilterData.
            WorkerCache.Store(buchungen, konten, until, PrognoseBuchungType.None, PrognoseBuchungType);
        }

        public override bool AnyDataAvailable(IList<IPrognoseKonto> konten)
        {
            // Always true, so this worker is never skipped for lack of data. An empty booking list
            // is handled in PrepareData instead.
            return true;
        }

        /// <summary>
        /// Returns one account's bookings for this worker's type. Every subclass here sorts them
        /// through SortItems.
        /// </summary>
        protected abstract IEnumerable<IAuswertungBuchung> FilterData(IPrognoseKonto konto, DateTime untilDate);

        protected virtual bool ShouldCreateParentPrognoseBuchung(PrognoseParameter parameter)
        {
            // By default follows AllowCreateParents; PrognoseWorkerVorgemerktZukuenftig overrides
            // this to always return false.
            return parameter.AllowCreateParents;
        }

        protected abstract string GetTitle();

        #region UnitOfWork
        protected override void UnitOfWorkRegister()
        {
            base.UnitOfWorkRegister();
            UnitOfWork.GetRepository<Buchung>().ObjectSetChanged += OnObjectSetChanged;
        }

        protected override void UnitOfWorkUnregister()
        {
            // Detaches the handler before base teardown, mirroring the order used when
            // registering.
            UnitOfWork.GetRepository<Buchung>().ObjectSetChanged -= OnObjectSetChanged;
            base.UnitOfWorkUnregister();
        }

        private void OnObjectSetChanged(object sender, ObjectSetChangedEventArgs objectSetChangedEventArgs)
        {
            // Only deletions invalidate the cache; inserted or modified Buchung objects do not
            // trigger this handler.
            if (objectSetChangedEventArgs.ObjectSetChangedType == ObjectSetChangedTypes.Deleted)
            {
                InvalidateCache();
            }
        }
        #endregion UnitOfWork

        protected override IList<IPrognoseBuchung> PrepareData(IList<IAuswertungBuchung> buchungen, PrognoseParameter parameter)
        {
            // An empty input returns an empty list, so no summary row titled by GetTitle is
            // created.
            if (!buchungen.Any())
            {
                return new List<IPrognoseBuchung>();
            }
            if (ShouldCreateParentPrognoseBuchung(parameter))
            {
                return PrepareDataWithParent(buchungen, parameter);
            }
            return PrepareDataWithoutParent(buchungen);
        }

        private IList<IPrognoseBuchung> PrepareDataWithParent(IList<IAuswertungBuchung> buchungen, PrognoseParameter parameter)
        {
            var result = new List<IPrognoseBuchung>();
            // The summary row is dated today and carries KategorieSumme. Its Betrag and
            // BetragHauswaehrung are raised by each non-split child below.
            var parentAuswertungBuchung = new AuswertungBuchung
            {
                Verwendungszweck = GetTitle(),
                Buchungsdatum = Today,
                Valuta = Today,
                Kategorie1 = KategorieSumme,
                PrognoseType = PrognoseBuchungType.None
            };
            var parentPrognoseBuchung = new PrognoseBuchung
            {
                AuswertungBuchung = parentAuswertungBuchung,
                PrognoseBuchungType = PrognoseBuchungType,
                Kursiv = (PrognoseBuchungType == PrognoseBuchungType.FälligeErwarteteBuchungen || PrognoseBuchungType == PrognoseBuchungType.Erwartet || PrognoseBuchungType == PrognoseBuchungType.ÜberfälligErwartet || PrognoseBuchungType == PrognoseBuchungType.Vorgemerkt),
                Zurueckgestellt = parentAuswertungBuchung.Buchungstyp == 1 && PrognoseBuchungType == PrognoseBuchungType.ZurueckgestellteErwarteteBuchungenUndEinträgeDieBeobachtetWerdenSollen
            };
            // The parent is its own Marker, and its children receive it as their Marker. In flat
            // mode each row's Marker is its account instead.
            parentPrognoseBuchung.Marker = parentPrognoseBuchung;
            result.Add(parentPrognoseBuchung);
            var splittBuchungen = new List<PrognoseBuchung>();
            var prognoseBuchungTypes = PrognoseBuchungType.None;

            // ORs the requested types into one flag mask. For example, requesting Erwartet and
            // Vorgemerkt lets both of those workers pass HasFlag. A worker whose type is absent
            // returns only the summary row, with no children added.
            foreach (var item in parameter.PrognoseBuchungTypes)
            {
                prognoseBuchungTypes |= item;
            }

            if (prognoseBuchungTypes.HasFlag(PrognoseBuchungType))
            {
                // Each non-split booking becomes a child of the summary row and adds its amounts
                // to it. For example, children of 100 and -30 raise the parent's Betrag by 70.
                foreach (var buchung in buchungen.Where(b => !b.SplittID.HasValue))
                {
                    var prognoseBuchung = CreatePrognoseBuchung(buchung, parentPrognoseBuchung);
                    prognoseBuchung.ParentID = parentPrognoseBuchung.ID;
                    parentPrognoseBuchung.AddChild(prognoseBuchung);
                    parentAuswertungBuchung.Betrag += buchung.Betrag;
                    parentAuswertungBuchung.BetragHauswaehrung += buchung.BetragHauswaehrung;
                    result.Add(prognoseBuchung);
                    // Rows with IsSplitKategorie are remembered as the only candidates
                    // UpdateSplittParent can match.
                    if (buchung.IsSplitKategorie)
                    {
                        splittBuchungen.Add(prognoseBuchung);
                    }
                }
                // Split parts are neither children of the summary row nor added to its sums. Their
                // Marker is their account, and their ParentID points at the split booking's row.
                foreach (var splittBuchung in buchungen.Where(b => b.SplittID.HasValue))
                {
                    var prognoseBuchung = CreatePrognoseBuchung(splittBuchung, splittBuchung.Konto);
                    UpdateSplittParent(prognoseBuchung, splittBuchungen);
                    result.Add(prognoseBuchung);
                }
            }
            return result;
        }

        private IList<IPrognoseBuchung> PrepareDataWithoutParent(IList<IAuswertungBuchung> buchungen)
        {
            var result = new List<IPrognoseBuchung>();
            var splittBuchungen = new List<PrognoseBuchung>();

            foreach (var buchung in buchungen.Where(b => !b.SplittID.HasValue))
            {
                var prognoseBuchung = CreatePrognoseBuchung(buchung, buchung.Konto);
                result.Add(prognoseBuchung);
                if (buchung.IsSplitKategorie)
                {
                    splittBuchungen.Add(prognoseBuchung);
                }
            }
            foreach (var splittBuchung in buchungen.Where(b => b.SplittID.HasValue))
            {
                var prognoseBuchung = CreatePrognoseBuchung(splittBuchung, splittBuchung.Konto);
                UpdateSplittParent(prognoseBuchung, splittBuchungen);
                result.Add(prognoseBuchung);
            }
            return result;
        }

        /// <summary>
        /// Rows are italic for Buchungstyp 1, 2 or 4. Zurueckgestellt needs Buchungstyp 1 and the
        /// worker type that covers deferred expected bookings.
        /// </summary>
        private PrognoseBuchung CreatePrognoseBuchung(IAuswertungBuchung buchung, object marker)
        {
            return new PrognoseBuchung
            {
                AuswertungBuchung = buchung,
                Marker = marker,
                PrognoseBuchungType = PrognoseBuchungType,
                Kursiv = (buchung.Buchungstyp == 2 || buchung.Buchungstyp == 4 || buchung.Buchungstyp == 1),
                Zurueckgestellt = buchung.Buchungstyp == 1 && PrognoseBuchungType == PrognoseBuchungType.ZurueckgestellteErwarteteBuchungenUndEinträgeDieBeobachtetWerdenSollen,
                VorgemerktZukuenftig = PrognoseBuchungType == PrognoseBuchungType.VorgemerktZukünftig
            };
        }

        /// <summary>
        /// Mirrors a booking from its counter-account's side by swapping Konto, GegenKonto and
        /// their IDs and negating both amounts. For example, -50 on account A with Gegenkonto B
        /// becomes +50 on B with Gegenkonto A. Kategorie1 is replaced by
        /// Termin.KategorieAutomatischeGegenbuchung, and GegenBuchung is null unless the source is
        /// a Buchung.
        /// </summary>
        protected IAuswertungBuchung CreateGegenBuchung(IAuswertungBuchung buchung)
        {
            return new AuswertungBuchung
            {
                IstAutomatischeGegenbuchung = true,
                Empfaenger = buchung.Empfaenger,
                Valuta = buchung.Valuta,
                Buchungsdatum = buchung.Buchungsdatum,
                Buchungstyp = buchung.Buchungstyp,
                Verwendungszweck = buchung.Verwendungszweck,
                Kategorie1 = Termin.KategorieAutomatischeGegenbuchung,
                Kategorie2 = buchung.Kategorie2,
                Kategorie3 = buchung.Kategorie3,
                Kategorie4 = buchung.Kategorie4,
                Kategorie5 = buchung.Kategorie5,
                Betrag = -buchung.Betrag,
                BetragHauswaehrung = -buchung.BetragHauswaehrung,
                Konto = buchung.GegenKonto,
                KontoID = buchung.GegenkontoID,
                GegenKonto = buchung.Konto,
                GegenkontoID = buchung.KontoID,
                GegenBuchung = buchung as Buchung,
                GegenBuchungID = buchung.BuchungID,
                PrognoseType = PrognoseBuchungType
            };
        }

        protected IEnumerable<IAuswertungBuchung> SortItems(IEnumerable<IAuswertungBuchung> items)
        {
            // Orders by Valuta, then BuchungID, then SplittID; a null SplittID sorts before any
            // value. The sequence is evaluated lazily when enumerated.
            return items.OrderBy(buchung => buchung.Valuta).ThenBy(buchung => buchung.BuchungID).ThenBy(buchung => buchung.SplittID);
        }

        private void UpdateSplittParent(IPrognoseBuchung pBuchung, IEnumerable<IPrognoseBuchung> prognoseBuchungen)
        {
            // A SplittID of null or 0 means the row is no split part. If no candidate has a
            // matching BuchungID, ParentID is left unchanged.
            if (pBuchung.AuswertungBuchung.SplittID.GetValueOrDefault() != 0)
            {
                var parent = prognoseBuchungen.FirstOrDefault(p => p.AuswertungBuchung.BuchungID == pBuchung.AuswertungBuchung.SplittID);
                if (parent != null)
                {
                    pBuchung.ParentID = parent.ID;
                }
            }
        }
    }
}
