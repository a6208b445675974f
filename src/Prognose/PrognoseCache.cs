/*
 * Keeps one prognosis worker per booking type, runs the workers for the requested types one after
 * another, merges their bookings sorted by value date, and then filters them by booking type,
 * account and budget kind. GetPrognose reads accounts through the unit of work, so SetUnitOfWork
 * must be called before it. AddWorker links each worker back to this cache, and workers report
 * changes through WorkerDataChanged, which raises PrognoseDataChanged. Only one GetPrognose call
 * runs at a time, guarded by an interlocked counter. GetPrognoseAsync wraps that call on the
 * thread pool and hands the result to a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.BusinessLogik;
using Rendazo.DalraNex.Services.PocoEntities.Interface;
using Rendazo.Utils.Classes;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using System.Windows.Threading;

namespace Rendazo.DalraNex.Services.Prognose
{
    public class PrognoseCache : IPrognoseCache
    {
        public PrognoseCache()
        {
            Workers = new Dictionary<PrognoseBuchungType, IPrognoseWorker>();
        }

        /// <summary>
        /// 0 while idle and 1 while a GetPrognose call is active; it is set by CompareExchange and
        /// released by Decrement in the finally block.
        /// </summary>
        private long _getPrognoseIsRunning;
        /// <summary>
        /// Keyed by each worker's own PrognoseBuchungType; AddWorker refuses a second, different
        /// worker for a key that is already taken.
        /// </summary>
        private readonly Dictionary<PrognoseBuchungType, IPrognoseWorker> Workers;

        private readonly RendazoWeakDelegate<PrognoseDataChanged> _weakPrognoseDataChanged = new RendazoWeakDelegate<PrognoseDataChanged>();

        protected virtual void OnWorkerDataChanged(PrognoseBuchungType prognoseBuchungType)
        {
            // Target can be null when nobody has subscribed, hence the conditional invoke; this
            // cache is passed as the sender.
            _weakPrognoseDataChanged.Target?.Invoke(this, prognoseBuchungType);
        }

        public event PrognoseDataChanged PrognoseDataChanged
        {
            add => _weakPrognoseDataChanged.Add(value);
            remove => _weakPrognoseDataChanged.Remove(value);
        }


        /// <summary>
        /// The returned task fails before any work starts if there is no callback, and carries any
        /// exception of the workers to the caller. The callback is sent to the given Dispatcher
        /// when called from another thread, and otherwise runs on the current thread.
        /// </summary>
        public async Task GetPrognoseAsync(PrognoseParameterAsync prognoseParameter)
        {
            if (prognoseParameter.PrognoseAsyncFinished == null) { throw new ValueNullException("PrognoseAsyncFinished"); }
            // After ConfigureAwait(false) this code may continue on a pool thread, which is why
            // the dispatcher access check below is needed.
            var progResult = await InternalGetPrognoseAsync(prognoseParameter).ConfigureAwait(false);
            // Awaiting the operation's Task keeps the returned task pending until the callback has
            // run on the dispatcher thread.
            if (prognoseParameter.Dispatcher != null && !prognoseParameter.Dispatcher.CheckAccess()) { await prognoseParameter.Dispatcher.BeginInvoke((Action)(() => prognoseParameter.PrognoseAsyncFinished(prognoseParameter, progResult))).Task; }
            else { prognoseParameter.PrognoseAsyncFinished(prognoseParameter, progResult); }
        }


        private async Task<IEnumerable<IPrognoseBuchung>> InternalGetPrognoseAsync(PrognoseParameter prognoseParameter)
        {
            IEnumerable<IPrognoseBuchung> result = null;
            // The synchronous GetPrognose, including its wait for the running counter, runs on a
            // pool thread; the result is captured by the closure.
            await Task.Run(() => result = this.GetPrognose(prognoseParameter)).ConfigureAwait(false);
            return result;
        }

        public IEnumerable<IPrognoseBuchung> GetPrognose(PrognoseParameter prognoseParameter)
        {
            #region check prognoseParameter
            // The null check comes before the counter is taken, so a null argument fails without
            // blocking or holding the counter.
            if (prognoseParameter == null) { throw new ArgumentNullException("prognoseParameter"); }
            // Requests run one after another: a caller polls every 10 ms until no other
            // GetPrognose call is active, taking the counter in the same atomic step.
            while (Interlocked.CompareExchange(ref _getPrognoseIsRunning, 1, 0) != 0) { Thread.Sleep(10); }
            #endregion

            // The finally block releases the counter even when a worker or the filter throws, so
            // later callers are not stuck polling.
            try
            {


                //wenn Vertraege angefordert werden, dann auch Umbuchungen
                var prognoseTyps = prognoseParameter.PrognoseBuchungTypes.ToList();
                bool isVertraege = false;
                bool isUmbuchungen = false;
                foreach (PrognoseBuchungType buchungType in prognoseTyps)
                {
                    // Any requested value that contains the UmbuchungPush bit counts as a request
                    // for contracts.
                    if ((buchungType & PrognoseBuchungType.UmbuchungPush) != 0) { isVertraege = true; }
                    if ((buchungType & PrognoseBuchungType.Umbuchung) != 0) { isUmbuchungen = true; }

                }

                // Umbuchung goes first so that its bookings are already in collectedBuchungen when
                // later workers run. For example, [UmbuchungPush] becomes [Umbuchung,
                // UmbuchungPush]. Because ToList copied the request, the caller's
                // PrognoseBuchungTypes stay unchanged.
                if (isVertraege && !isUmbuchungen) { prognoseTyps.Insert(0, PrognoseBuchungType.Umbuchung); }

                // This throws if SetUnitOfWork has not supplied a unit of work yet.
                var alleKonten = _unitOfWork.GetRepository<Konto>().GetAll().ToList();
                var automaticKonten = new List<Konto>();

                if (prognoseParameter.Konten != null)
                {
                    foreach (IPrognoseKonto kto in prognoseParameter.Konten)
                    {
                        kto.KontoUsedForPrognose = true;
                    }

                    // Every active account the caller did not pass is added with
                    // KontoUsedForPrognose false, so workers see all active accounts but can tell
                    // the requested ones apart.
                    foreach (var konto in alleKonten)
                    {
                        if (konto.KontoAktiv.HasValue && konto.KontoAktiv.Value && !prognoseParameter.Konten.Contains(konto))
                        {
                            konto.KontoUsedForPrognose = false;
                            prognoseParameter.Konten.Add(konto);
                            automaticKonten.Add(konto);
                        }
                    }
                }



                var collectedBuchungen = new List<IPrognoseBuchung>();
                foreach (PrognoseBuchungType prognoseType in prognoseTyps)
                {
                    // Enum.GetValues includes combined values as well as single flags, so a
                    // requested combination runs every worker registered under a value sharing a
                    // bit with it. If a flag appears in two requested entries, its worker runs
                    // twice and its bookings are added twice.
                    foreach (PrognoseBuchungType prognoseBeschraenktTypeEnum in Enum.GetValues(typeof(PrognoseBuchungType))) //hier über prognoseTypEnum damit auch alle einzelne enums abgearbeitet werden
                    {
                        //hier auch alle einzelne enums abarbeiten 
                        if ((prognoseBeschraenktTypeEnum & prognoseType) != 0)
                        {
                            if (Workers.TryGetValue(prognoseBeschraenktTypeEnum, out var worker))
                            {
                                // Each worker receives everything collected so far, so the order
                                // of prognoseTyps decides what a worker can see.
                                var prognosen = worker.GetData(prognoseParameter, collectedBuchungen);
                                collectedBuchungen.AddRange(prognosen);
                            }
                        }
                    }

                }

                if (automaticKonten.Any())
                {
                    foreach (var kto in automaticKonten)
                    {
                        // The added accounts are removed before filtering, so
                        // FiltersortedCollection matches bookings only against the caller's own
                        // accounts.
                        prognoseParameter.Konten.Remove(kto);
                    } //damit nicht doppelt
                }


                // OrderBy is stable, so bookings with the same Valuta keep the order in which the
                // workers produced them.
                var sortedCollectedBuchungen = collectedBuchungen.OrderBy(buchungen => buchungen.AuswertungBuchung.Valuta).ToList();
                return FiltersortedCollection(sortedCollectedBuchungen, prognoseParameter);
            }
            finally { Interlocked.Decrement(ref _getPrognoseIsRunning); }


        }


        internal IEnumerable<IPrognoseBuchung> FiltersortedCollection(List<IPrognoseBuchung> sortedCollectedBuchungen, PrognoseParameter prognoseParameter)
        {
            var finalCollectedBuchungen = new List<IPrognoseBuchung>();

            var isFaellige = false;
            bool isGeplant = false;
            bool isErwartete = false;
            var sortArtFaelligeErwarteteGeplante = prognoseParameter.PrognoseBudgetArt;
            if (sortArtFaelligeErwarteteGeplante.HasFlag(PrognoseBudgetsArt.Faellige)) { isFaellige = true; }
            if (sortArtFaelligeErwarteteGeplante.HasFlag(PrognoseBudgetsArt.Erwartete)) { isErwartete = true; }
            if (sortArtFaelligeErwarteteGeplante.HasFlag(PrognoseBudgetsArt.Geplante)) { isGeplant = true; }


            // The mask is built from the caller's original list, not from prognoseTyps. As a
            // result, the Umbuchung type inserted implicitly only passes the first test below when
            // the caller also requested it.
            var currentEnumValueAllowed = PrognoseBuchungType.None;
            foreach (var item in prognoseParameter.PrognoseBuchungTypes)
            {
                currentEnumValueAllowed = currentEnumValueAllowed | item;
            }


            foreach (IPrognoseBuchung prognoseBuchung in sortedCollectedBuchungen) //alle dump die Konten nicht enhalten
            {
                if (prognoseBuchung.Childs != null)
                {
                    // Children are filtered first with the same rules; the parent's amounts then
                    // become the sums of the kept children. For example, kept children of 100 and
                    // -40 give a Betrag of 60.
                    var cps = FiltersortedCollection(prognoseBuchung.Childs, prognoseParameter);
                    prognoseBuchung.Childs.Clear();
                    prognoseBuchung.Childs.AddRange(cps); //keine neue Liste, damit event ChildsCollection abbekommt
                    prognoseBuchung.Betrag = cps.Sum(nc => nc.Betrag);
                    prognoseBuchung.BetragHauswaehrung = cps.Sum(nc => nc.BetragHauswaehrung);
                }


                //kursive buchungen out von heute oder früher nehmen
                if (prognoseBuchung.Kursiv && prognoseBuchung.Valuta <= DateTime.Today && prognoseParameter.Konten.Any(kon => kon.KontoID == prognoseBuchung.AuswertungBuchung.Konto?.KontoID))
                {
                    // Such bookings bypass the type and budget kind checks below entirely.
                    finalCollectedBuchungen.Add(prognoseBuchung);
                    continue;
                }


                // Since && binds tighter than ||, a booking passes when its type is allowed and
                // its account was requested, or its type is exactly UmbuchungPush, or it has no
                // account.
                if ((currentEnumValueAllowed.HasFlag(prognoseBuchung.PrognoseBuchungType)) && (prognoseParameter.Konten.Any(kon => kon.KontoID == prognoseBuchung.AuswertungBuchung.Konto?.KontoID)) || (prognoseBuchung.PrognoseBuchungType == PrognoseBuchungType.UmbuchungPush) || prognoseBuchung.AuswertungBuchung.Konto == null)
                {
                    //Buchungen für Planung
                    if (prognoseBuchung.AuswertungBuchung?.Termin != null)
                    {
                        // A booking with a Termin is kept as planned only when Geplante is set,
                        // and as expected only when Erwartete is set.
                        if (prognoseBuchung.AuswertungBuchung.Termin.IstPlanungsbuchung && isGeplant) { finalCollectedBuchungen.Add(prognoseBuchung); }
                        if (!prognoseBuchung.AuswertungBuchung.Termin.IstPlanungsbuchung && isErwartete) { finalCollectedBuchungen.Add(prognoseBuchung); }
                    }
                    else if (prognoseBuchung.AuswertungBuchung.GetType() == typeof(BudgetBuchung))
                    {
                        // The exact-type comparison means subclasses of BudgetBuchung fall through
                        // to the else branch. A budget booking needs Faellige: with WithPrognose
                        // it also needs Geplante, and without WithPrognose it needs Geplante to be
                        // unset.
                        BudgetBuchung budgetBuchung = (BudgetBuchung)prognoseBuchung.AuswertungBuchung;
                        if (isFaellige && budgetBuchung.WithPrognose && isGeplant) { finalCollectedBuchungen.Add(prognoseBuchung); }
                        else if (isFaellige && !budgetBuchung.WithPrognose && !isGeplant) { finalCollectedBuchungen.Add(prognoseBuchung); }
                    }
                    else
                    {
                        // A parent whose filtered children sum to 0 in either currency is dropped.
                        if ((prognoseBuchung.Childs != null && ((prognoseBuchung.Betrag != 0 && prognoseBuchung.BetragHauswaehrung != 0))) || (prognoseBuchung.Childs == null)) //wenn Childs und der Betrag 0 ist, wird die Buchung ignoriert (nicht angezeigt)
                        {
                            finalCollectedBuchungen.Add(prognoseBuchung);
                        }
                    }
                }
            }
            return finalCollectedBuchungen;
        }



        public bool AnyDataAvailable()
        {
            var retvalue = false;
            // The loop does not stop at the first hit, so every registered worker is asked;
            // Undefined is skipped.
            foreach (PrognoseBuchungType prognoseBuchungTypeEnum in Enum.GetValues(typeof(PrognoseBuchungType)))
            {
                if (prognoseBuchungTypeEnum != PrognoseBuchungType.Undefined && AnyDataAvailable(prognoseBuchungTypeEnum)) { retvalue = true; }
            }
            return retvalue;
        }
        public bool AnyDataAvailable(PrognoseBuchungType prognoseBuchungType)
        {
            // The lookup uses the exact key, so a single flag does not find a worker registered
            // under a combined value.
            if (Workers.TryGetValue(prognoseBuchungType, out var worker)) { return worker.AnyDataAvailable(null); }
            return false;
        }
        public void AddWorker(IPrognoseWorker worker)
        {
            #region ParameterÜberprüfung
            if (worker == null) { throw new ArgumentNullException("worker"); }
            #endregion


            var prognoseType = worker.PrognoseBuchungType;

            // Registering the same worker again does nothing; only a different worker for a taken
            // type throws.
            if (!Workers.ContainsKey(prognoseType))
            {
                Workers.Add(prognoseType, worker);
                worker.PrognoseCache = this;
                // A worker added before SetUnitOfWork receives the unit of work from SetUnitOfWork
                // instead.
                if (_unitOfWork != null) { worker.UnitOfWork = _unitOfWork; }
            }
            else if (Workers[prognoseType] != worker) { throw new TypeAlreadyRelatedToOtherWorkerException(); }

        }
        public void WorkerDataChanged(PrognoseBuchungType prognoseBuchungType)
        {
            // Workers call this through their PrognoseCache reference to notify subscribers.
            OnWorkerDataChanged(prognoseBuchungType);
        }

        public PrognoseBuchungType AllPrognoseBuchungTypes
        {
            get
            {
                // This is the constant All, independent of which workers are registered.
                return PrognoseBuchungType.All;
            }
        }
        public PrognoseBuchungType AllRegisteredPrognoseBuchungTypes
        {
            get
            {
                // With no worker registered, this returns Undefined.
                var registeredTypes = PrognoseBuchungType.Undefined;
                foreach (PrognoseBuchungType prognoseType in Workers.Values.Select(n => n.PrognoseBuchungType))
                {
                    registeredTypes = registeredTypes | prognoseType;
                }
                return registeredTypes;
            }
        }


        /// <summary>
        /// Read by GetPrognose to load accounts and by AddWorker to hand the unit of work to new
        /// workers.
        /// </summary>
        private IUnitOfWork _unitOfWork;
        public void SetUnitOfWork(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
            // Workers added later get it from AddWorker.
            foreach (var worker in Workers.Values) { worker.UnitOfWork = unitOfWork; }
        }

        public void Reset()
        {
            // Only the workers' caches are invalidated; the registrations and the unit of work
            // stay in place.
            foreach (var prognoseWorker in Workers.Values)
            {
                prognoseWorker.InvalidateCache();
            }
        }
    }
}
