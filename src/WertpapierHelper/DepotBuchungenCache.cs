/*
 * Builds an in-memory list of depot bookings from stored depot orders and asset-depot entries, and
 * rebuilds it when those change. Repository and currency-rate change events set the pending flag
 * _recalcCache and push into _recalcNotificationBuffer, whose handler runs CheckRecalcCache on the
 * dispatcher thread. Reading DepotBuchungen runs the same check. A run cancels the previous one.
 * Then, on a pool thread serialized by _laufLock, it loads data in its own unit of work and
 * rewrites each order's running stock and average price. It walks every day up to today per
 * securities account, booking stock changes, gains and losses, then adds value-change bookings for
 * asset depots. InitCache must be called first, on the UI thread; ResetCache or Dispose detaches
 * the cache again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities.Interface;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Classes.Extensions;
using JetBrains.Annotations;

namespace Rendazo.DalraNex.Services.WertpapierHelper
{
    /// <summary>
    /// InitCache attaches the handlers and calls Start. While started, a pending recalculation is
    /// run when requested. After Stop, requests only mark the cache pending until Start is called
    /// again.
    /// </summary>
    public class DepotBuchungenCache : IDepotBuchungenCache, IDisposable
    {
        #region private Fields

        /// <summary>
        /// Set by Init. RecalcNotificationBufferEvent uses it to bring CheckRecalcCache onto the
        /// thread that called InitCache.
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// Created by CreateKursCache during Init and set to null by UnRegister. After ResetCache,
        /// InitCache has to run again before the next calculation, since InternalReset and the
        /// daily walk use it.
        /// </summary>
        [NotNull]
        protected WertpapierKursCache WertpapierKursCache { get; set; }
        /// <summary>
        /// Collects recalculation requests. Its event calls RecalcNotificationBufferEvent, which
        /// ignores the values; both callers add 0.
        /// </summary>
        private NotificationBuffer<int> _recalcNotificationBuffer;
        /// <summary>
        /// Token source of the latest run. GetDepotBuchungen cancels and replaces it for every run,
        /// and Stop cancels it.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Result list. Every access locks the list itself, because runs fill it on a pool thread
        /// while readers copy it.
        /// </summary>
        private readonly List<IAuswertungBuchung> _depotBuchungen;
        /// <summary>
        /// Held for the whole body of a run, so a new run waits until a cancelled one has left
        /// CalcDepotBuchungen.
        /// </summary>
        private readonly object _laufLock = new object();

        /// <summary>
        /// Holds the subscribers of DepotBuchungenChangedEvent; NotifySaved raises them through its
        /// Target.
        /// </summary>
        private readonly RendazoWeakDelegate<EventHandler<DepotBuchungsCacheDepotBuchungenChangedEventArgs>> _weakDepotBuchungenChanged =
            new RendazoWeakDelegate<EventHandler<DepotBuchungsCacheDepotBuchungenChangedEventArgs>>();
        private IWaehrungsCache _waehrungsCache;
        /// <summary>
        /// Pending flag. Init, Reset and the change handlers set it. Only a run that finishes
        /// without cancellation clears it.
        /// </summary>
        protected bool _recalcCache;
        /// <summary>
        /// True from the start of a run until it completes. A cancelled or failed run leaves it
        /// true, so IsReady stays false until a later run completes.
        /// </summary>
        private bool _calculating;
        /// <summary>
        /// Incremented once per run to give each run's unit of work its own name, such as dbc1,
        /// then dbc2.
        /// </summary>
        private int _counter;
        private bool disposedValue;
        #endregion

        /// <summary>
        /// Raised with typeof(DepotBuchung) after each completed run, possibly on a pool thread;
        /// see NotifySaved.
        /// </summary>
        public event EventHandler<DepotBuchungsCacheDepotBuchungenChangedEventArgs> DepotBuchungenChangedEvent
        {
            add
            {
                _weakDepotBuchungenChanged.Add(value);
                return;
            }
            remove
            {
                _weakDepotBuchungenChanged.Remove(value);
                return;
            }
        }

        #region public Properties
        public IEnumerable<IAuswertungBuchung> DepotBuchungen
        {
            get
            {
                // Starts a pending recalculation without waiting for it. Check IsReady before
                // relying on the contents. A run fills the list on a pool thread, so readers get a
                // copy.
                CheckRecalcCache();
                lock (_depotBuchungen)
                {
                    return _depotBuchungen.ToList();
                }
            }
        }
        [NotNull]
        protected IWaehrungsCache WaehrungsCache
        {
            get
            {
                // Resolved from the container on first access and kept afterwards.
                return _waehrungsCache ?? (_waehrungsCache = DataProviderContainer.Resolve<IWaehrungsCache>());
            }
        }
        #endregion

        #region public Methods
        /// <summary>
        /// Order matters: Init takes the dispatcher, creates the price cache and decides whether
        /// work is pending; Register attaches the handlers; Start launches the pending run without
        /// waiting. Init and Register log their own exceptions, so Start runs even if they failed.
        /// </summary>
        public void InitCache()
        {
            Wertpapier.PreloadDataAndAllNavigationSets(DataProviderContainer.DefaultUnitOfWork);
            Init();
            Register();
            Start();
        }

        /// <summary>
        /// Stop comes first, so the current run is cancelled before the list is emptied and the
        /// handlers are removed.
        /// </summary>
        public void ResetCache()
        {
            Stop();
            Clear();
            UnRegister();
        }
        #endregion
        #region ctor
        /// <summary>
        /// Only the notification buffer is created here; the dispatcher, the price cache and the
        /// pending state come from Init.
        /// </summary>
        public DepotBuchungenCache()
        {
            _depotBuchungen = new List<IAuswertungBuchung>();
            _recalcCache = false;
            _recalcNotificationBuffer = new NotificationBuffer<int>(RecalcNotificationBufferEvent);
        }

        /// <summary>
        /// Virtual, so a derived class can supply another price cache; the default one works on the
        /// default unit of work.
        /// </summary>
        protected virtual void CreateKursCache()
        {
            WertpapierKursCache = new WertpapierKursCache { UnitOfWork = DataProviderContainer.DefaultUnitOfWork  };
        }
            #endregion
        #region private Methods
        protected void Init()
        {
            try
            {
                // CurrentDispatcher belongs to the calling thread, so InitCache must run on the UI
                // thread for the marshalling to reach it. Taken first, so change notifications
                // find it even if the steps below fail.
                _dispatcher = Dispatcher.CurrentDispatcher;
                CreateKursCache();
                // Work is pending at start when the configuration requests it or when any
                // DepotOrder or BestandsdepotOrder exists. A database without orders therefore
                // starts with IsReady true and an empty list.
                _recalcCache = CheckRecalcCacheConfig() ||
                               DataProviderContainer.DefaultUnitOfWork.GetRepository<DepotOrder>().Count() > 0 ||
                               DataProviderContainer.DefaultUnitOfWork.GetRepository<BestandsdepotOrder>().Count() > 0;
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// Unlike the currency handler, the repository handlers are added without removing them
        /// first. Each Register therefore needs exactly one UnRegister, or the handlers fire twice.
        /// </summary>
        protected void Register()
        {
            try
            {
                DataProviderContainer.DefaultUnitOfWork.GetRepository<DepotOrder>().ObjectSetChanged += DepotOrderActiveEntityOnObjectSetChanged;
                DataProviderContainer.DefaultUnitOfWork.GetRepository<Services.PocoEntities.Kur>().ObjectSetChanged += KurseActiveEntityOnObjectSetChanged;
                DataProviderContainer.DefaultUnitOfWork.GetRepository<BestandsdepotOrder>().ObjectSetChanged += BestandsDepotOrderActiveEntityOnObjectSetChanged;
                WaehrungsCache.KurseChangedEvent -= WaehrungsCacheOnKurseChangedEvent;
                WaehrungsCache.KurseChangedEvent += WaehrungsCacheOnKurseChangedEvent;
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// Every currency-rate change marks the cache stale, unlike repository changes, which need
        /// a CleanSet or an already pending recalculation.
        /// </summary>
        private void WaehrungsCacheOnKurseChangedEvent(IWaehrungsCache sender, WaehrungsCacheKurseChangedEventArgs waehrungsCacheKurseChangedEventArgs)
        {
            _recalcCache = true;
            _recalcNotificationBuffer.AddNotification(0);
        }

        /// <summary>
        /// All steps share one try, so a failure leaves the later steps undone and is only logged.
        /// </summary>
        private void UnRegister()
        {
            try
            {
                WaehrungsCache.KurseChangedEvent -= WaehrungsCacheOnKurseChangedEvent;
                WertpapierKursCache = null;
                DataProviderContainer.DefaultUnitOfWork.GetRepository<DepotOrder>().ObjectSetChanged -= DepotOrderActiveEntityOnObjectSetChanged;
                DataProviderContainer.DefaultUnitOfWork.GetRepository<Services.PocoEntities.Kur>().ObjectSetChanged -= KurseActiveEntityOnObjectSetChanged;
                DataProviderContainer.DefaultUnitOfWork.GetRepository<BestandsdepotOrder>().ObjectSetChanged -= BestandsDepotOrderActiveEntityOnObjectSetChanged;
                lock (_depotBuchungen)
                {
                    _depotBuchungen.Clear();
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// Virtual, so derived classes can redirect logging; CalcDepotBuchungen logs through
        /// DefaultLogging directly instead.
        /// </summary>
        protected virtual void Log(Exception ex)
        {
            DefaultLogging.Log(ex);
        }

        /// <summary>
        /// The three repository handlers differ only in their subscription. Each passes the event
        /// to HandleObjectSetChanged and logs failures, so no exception returns to the repository
        /// that raised it.
        /// </summary>
        private void DepotOrderActiveEntityOnObjectSetChanged(object sender, ObjectSetChangedEventArgs e)
        {
            try
            {
                HandleObjectSetChanged(e);
            }
            catch (Exception ex)
            {
                Log(ex);
            }

        }

        private void KurseActiveEntityOnObjectSetChanged(object sender, ObjectSetChangedEventArgs e)
        {
            try
            {
                HandleObjectSetChanged(e);
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }


        private void BestandsDepotOrderActiveEntityOnObjectSetChanged(object sender, ObjectSetChangedEventArgs e)
        {
            try
            {
                HandleObjectSetChanged(e);
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }


        /// <summary>
        /// Runs CheckRecalcCache on the dispatcher's thread: directly when already there, otherwise
        /// queued with BeginInvoke without waiting for it.
        /// </summary>
        private void RecalcNotificationBufferEvent(object sender, IEnumerable<int> args)
        {
            if (_dispatcher.CheckAccess())
            {
                CheckRecalcCache();
            }
            else
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)CheckRecalcCache);
            }
        }

        /// <summary>
        /// Only a CleanSet change marks the cache stale by itself. Any other change type requests a
        /// check only while a recalculation is already pending.
        /// </summary>
        private void HandleObjectSetChanged(ObjectSetChangedEventArgs e)
        {
            try
            {
                if (e.ObjectSetChangedType == ObjectSetChangedTypes.CleanSet)
                {
                    _recalcCache = true;
                }
                if (_recalcCache)
                {
                    _recalcNotificationBuffer.AddNotification(0);
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// Raised on whatever thread finishes the run. After the ConfigureAwait(false) awaits
        /// upstream this can be a pool thread, so UI subscribers have to marshal themselves.
        /// </summary>
        private void NotifySaved(Type type)
        {
            _weakDepotBuchungenChanged.Target?.Invoke(this, new DepotBuchungsCacheDepotBuchungenChangedEventArgs(type));
        }

        private void Clear()
        {
            lock (_depotBuchungen)
            {
                _depotBuchungen.Clear();
            }
        }

        /// <summary>
        /// While stopped, no run is started; the cache is only marked pending, so the next Start
        /// runs it. A call during a running calculation replaces it, because GetDepotBuchungen
        /// cancels the previous token.
        /// </summary>
        private async Task RecalcCache()
        {
            if (IsRunning == false)
            {
                _recalcCache = true;
                return;
            }
            await GetDepotBuchungen().ConfigureAwait(false);
            // Clears the request stored in the configuration once the run has finished. A
            // cancelled or failed run leaves the recalculation pending, and the request with it.
            if (_recalcCache == false)
            {
                ResetRecalcCacheConfig();
            }
        }

        /// <summary>
        /// Writes false to the database-scoped setting only when it currently reads true, so an
        /// unset request causes no write.
        /// </summary>
        protected virtual void ResetRecalcCacheConfig()
        {
            if (Config.GetBoolProperty("DepotCache", "RecalcCache", false))
            {
                Config.SetProperty(Config.Scope.Database, "DepotCache", "RecalcCache", false);
            }
        }

        #region GetDepotBuchungen
        private async Task GetDepotBuchungen()
        {
            try
            {
                // The run empties the list when it starts. Readers see it old, empty or partly
                // filled until NotifySaved.
                _calculating = true;
                // The run still in progress stops at its next cancellation check and releases
                // _laufLock, which the new run then takes.
                _cts?.Cancel();
                _cts = new CancellationTokenSource();
                CancellationToken token = _cts.Token;
                await CalcDepotBuchungenAsync(token).ConfigureAwait(false);
                // A cancelled run returns without clearing the flags or raising the event. The run
                // that replaced it, or a later one after Start, does that.
                if (token.IsCancellationRequested)
                {
                    return;
                }
                // Cleared only after the list is complete, so IsReady turns true just before the
                // event is raised.
                _recalcCache = false;
                _calculating = false;
                NotifySaved(typeof(DepotBuchung));
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }
        #endregion

        #region CalculationDepotBuchungLongRunningAction
        protected virtual TaskScheduler Scheduler => TaskScheduler.FromCurrentSynchronizationContext();

        /// <summary>
        /// Empties the result list and the price cache. CalcDepotBuchungenAsync calls it under
        /// _laufLock at the start of every run.
        /// </summary>
        private void InternalReset()
        {
            lock (_depotBuchungen)
            {
                _depotBuchungen.Clear();
            }
            WertpapierKursCache.Reset();
        }

        /// <summary>
        /// Empties the results and marks them stale, but starts nothing. The next CheckRecalcCache,
        /// for example on reading DepotBuchungen, starts the run.
        /// </summary>
        public void Reset()
        {
            InternalReset();
            _recalcCache = true;
        }

        private Task CalcDepotBuchungenAsync(CancellationToken token)
        {
            // Because the token is passed to Task.Run, a run cancelled before it starts never
            // executes. Awaiting it then throws, and GetDepotBuchungen logs that.
            return Task.Run(() =>
            {
                // One run at a time: a new run waits until a cancelled one has stopped before it
                // empties the list and the price cache, so the two never write at once.
                lock (_laufLock)
                {
                    InternalReset();
                    CalcDepotBuchungen(token);
                }
            }, token);
        }

        private void CalcDepotBuchungen(CancellationToken token)
        {
            // Called only under _laufLock, so increments of _counter never overlap.
            _counter++;
            using (var uow = DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("dbc" + _counter))
            {
                try
                {
                    IList<DepotOrder> depotOrderListAbStartDatum = null;
                    IList<Konto> vorhandeneAktienDepots = null;
                    IList<BestandsdepotOrder> bestandsdepotOrders = null;
                    try
                    {
                        // The preload settings apply only while the three lists and the DepotOrder
                        // navigation sets are loaded; finally restores them whether or not loading
                        // failed.
                        uow.EntityRepositoryParameter.PreloadAtStartup = true;
                        uow.EntityRepositoryParameter.ResetMasterChildSetsOnPreload = false;
                        depotOrderListAbStartDatum = uow.GetRepository<DepotOrder>().GetAll().ToList();
                        vorhandeneAktienDepots = uow.GetRepository<Konto>().Where(k => k.KontotypID == (int)Kontotyp.Wertpapier).ToList();
                        bestandsdepotOrders = uow.GetRepository<BestandsdepotOrder>().Where(b => b.Konto != null).ToList();
                        DepotOrder.PreloadDataAndAllNavigationSets(uow);
                    }
                    catch
                    {
                        // A failed load is swallowed: lists already loaded are kept and the rest
                        // become empty. The run goes on with partial data and still counts as
                        // complete.
                        depotOrderListAbStartDatum = depotOrderListAbStartDatum ?? new List<DepotOrder>();
                        vorhandeneAktienDepots = vorhandeneAktienDepots ?? new List<Konto>();
                        bestandsdepotOrders = bestandsdepotOrders ?? new List<BestandsdepotOrder>();
                    }
                    finally
                    {
                        uow.EntityRepositoryParameter.PreloadAtStartup = false;
                        uow.EntityRepositoryParameter.ResetMasterChildSetsOnPreload = true;
                    }
                    // Cancellation surfaces as OperationCanceledException, which this method
                    // swallows; GetDepotBuchungen detects it through the token instead.
                    token.ThrowIfCancellationRequested();
                    // Runs on all loaded orders before filtering, because distribution, gain, loss
                    // and Nachkauf orders feed the running totals too.
                    ReCalcOrderHistory(depotOrderListAbStartDatum, uow);
                    token.ThrowIfCancellationRequested();
                    // Keeps the same nine order types that add Nennwert to the stock in
                    // ReCalcOrderHistory. Sorting by Valuta lets BerechneWertpapierDepotBuchungen
                    // consume them with one enumerator.
                    depotOrderListAbStartDatum = depotOrderListAbStartDatum.Where(
                        dep => dep.OrderTypEnum == OrderTyp.Kauf || dep.OrderTypEnum == OrderTyp.Verkauf || dep.OrderTypEnum == OrderTyp.Auslieferung ||
                               dep.OrderTypEnum == OrderTyp.Umtausch || dep.OrderTypEnum == OrderTyp.LiveTrade || dep.OrderTypEnum == OrderTyp.KaufStücke || dep.OrderTypEnum == OrderTyp.Einlieferung || 
                               dep.OrderTypEnum == OrderTyp.Bonusaktie || dep.OrderTypEnum == OrderTyp.Split
                    ).OrderBy(depOrd => depOrd.Valuta).ToList();

                    BerechneWertpapierDepotBuchungen(depotOrderListAbStartDatum, vorhandeneAktienDepots, token);
                    token.ThrowIfCancellationRequested();

                    BerechneSachwertDepotBuchungen(bestandsdepotOrders, token);
                    token.ThrowIfCancellationRequested();

                    if (uow != null)
                    {
                        // ReCalcOrderHistory has already saved its order changes; this saves
                        // whatever changed on uow afterwards.
                        uow.Save();
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception aex)
                {
                    // Passed on, so the caller keeps the recalculation pending.
                    DefaultLogging.Log(aex);
                    throw;
                }
            }
        }
        #endregion

        /// <summary>
        /// Virtual, so derived classes can replace the lookup; false is passed as the default.
        /// </summary>
        protected virtual bool CheckRecalcCacheConfig()
        {
            return Config.GetBoolProperty("DepotCache", "RecalcCache", false);
        }

        /// <summary>
        /// async void, so the getter and the dispatcher can call it without waiting. The check and
        /// the run's start happen on the caller's thread; after ConfigureAwait(false) the rest may
        /// continue on a pool thread.
        /// </summary>
        protected async void CheckRecalcCache()
        {
            if (_recalcCache)
            {
                await RecalcCache().ConfigureAwait(false);
            }
        }
        #endregion

        /// <summary>
        /// Overload using the default unit of work and every DepotOrder; saves there if anything
        /// changed.
        /// </summary>
        public void ReCalcOrderHistory()
        {
            ReCalcOrderHistory(DataProviderContainer.DefaultUnitOfWork.GetRepository<DepotOrder>().GetAll().ToList(), DataProviderContainer.DefaultUnitOfWork);
        }

        /// <summary>
        /// For each account and security, walks the orders by OrderDatum, then DepotOrderID,
        /// keeping running totals. anzahlStuecke holds the units, summeGebuehren and
        /// summeGebuehrenML two cost sums, and istKosten the summed cash flows. Each order is
        /// stamped with the totals as they stand after it.
        /// </summary>
        public void ReCalcOrderHistory([NotNull] IList<DepotOrder> depotOrderListAbStartDatum, IUnitOfWork uow)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            foreach (var konto in depotOrderListAbStartDatum.Select(dep => dep.Konto).Distinct())
            {
                foreach (Wertpapier wpZuKonto in depotOrderListAbStartDatum.Where(dep => dep.Konto == konto).Select(k => k.Wertpapier).Distinct().ToList())
                {
                    // The running totals start from the values of the last order dated before
                    // startDatum, or from zero when none is found.
                    DateTime startDatum = depotOrderListAbStartDatum.Where(dep => dep.Konto == konto && dep.Wertpapier == wpZuKonto).Min(dep => dep.OrderDatum);
                    DepotOrder previousLastDepotOrder = depotOrderListAbStartDatum.Where(dep => dep.Konto == konto && dep.Wertpapier == wpZuKonto && dep.OrderDatum < startDatum).OrderBy(dep => dep.OrderDatum).LastOrDefault();
                    int depotId = konto.KontoID;
                    int wertpapierId = wpZuKonto.WertpapierID;

                    var summeGebuehren = 0m;
                    var summeGebuehrenML = 0m;
                    var wkGewinn = 0m;

                    var summeEinnahme = 0m;
                    var gesKosten = previousLastDepotOrder?.MittKaufKurs ?? 0;
                    var gesKostenDev = previousLastDepotOrder?.MittKaufDevKurs ?? 0;
                    var istKosten = previousLastDepotOrder?.ZinsUndDivi ?? 0;
                    var anzahlStuecke = previousLastDepotOrder?.Bestand ?? 0;
                    // Kurs is divided by this factor when costs are summed, and the average is
                    // multiplied back when stored, so MittKaufKurs is on the same scale as Kurs. A
                    // null factor or one below 1 becomes 1.
                    var kursFaktor = wpZuKonto?.Kursfaktor ?? 1;
                    if (kursFaktor < 1)
                    {
                        kursFaktor = 1;
                    }

                    foreach (DepotOrder dep in depotOrderListAbStartDatum.Where(dep => dep.KontoID == depotId && dep.WertpapierID == wertpapierId).OrderBy(dep => dep.OrderDatum).ThenBy(dep => dep.DepotOrderID).ToList())
                    {
                        // Filling Valuta from OrderDatum changes the entity. It is saved with the
                        // rest, and the later Valuta filter includes the order.
                        if (dep.Valuta == null)
                        {
                            dep.Valuta = dep.OrderDatum;
                        }
                        if ((dep.KontoID == depotId) && (dep.WertpapierID == wertpapierId) && (dep.OrderTyp != null))
                        {
                            // Orders whose OrderTyp matches no case still receive the current
                            // totals below.
                            switch (dep.OrderTyp)
                            {
                                // Kauf, Einlieferung, Auslieferung
                                case (int)OrderTyp.Kauf:
                                case (int)OrderTyp.LiveTrade:
                                case (int)OrderTyp.Einlieferung:
                                case (int)OrderTyp.KaufStücke:
                                case (int)OrderTyp.Verkauf:
                                case (int)OrderTyp.Auslieferung:
                                case (int)OrderTyp.Split:
                                case (int)OrderTyp.Bonusaktie:
                                case (int)OrderTyp.Umtausch:
                                {
                                    var nennwert = dep.Nennwert ?? 0;
                                    var wkKosten = dep.WechselKurs ?? 0;
                                    var kurs = dep.Kurs ?? 0;

                                    // Anything below ZERO, including zero and missing rates,
                                    // becomes 1, which keeps the divisions by wkKosten defined.
                                    if (wkKosten < ZERO)
                                    {
                                        wkKosten = 1;
                                    }

                                    // Nennwert is added for every type in this branch, so the
                                    // stock falls only when Nennwert is negative.
                                    anzahlStuecke = anzahlStuecke + nennwert;

                                    // Split and Umtausch have no case here and change only the
                                    // stock, so the recalculation below spreads the same cost over
                                    // more units: 505.5 over 10 units becoming 20 gives gesKosten
                                    // 25.275.
                                    switch (dep.OrderTyp)
                                    {
                                        case (int)OrderTyp.LiveTrade:
                                        case (int)OrderTyp.Kauf:
                                        case (int)OrderTyp.Einlieferung:
                                            {
                                                // Courtage, Spesen and Gebuehren are added to
                                                // summeGebuehrenML as they are and to summeGebuehren
                                                // times wkKosten. The price amount plus FremdSpesen
                                                // and Stueckzinsen goes the other way. Example: 10
                                                // units at Kurs 50, factor 1, fees 5, wkKosten 1.1
                                                // add 500 + 5.5 = 505.5 and 500 / 1.1 + 5 ≈ 459.55,
                                                // giving gesKosten 50.55 and gesKostenDev 1.1.
                                                decimal gebuehrenML = (dep.Courtage ?? 0) + (dep.Spesen ?? 0) + (dep.Gebuehren ?? 0);
                                                decimal betrag = nennwert * (kurs / kursFaktor);
                                                decimal gebuehren = betrag + (dep.FremdSpesen ?? 0) + (dep.Stueckzinsen ?? 0);

                                                summeGebuehren = summeGebuehren + gebuehren + gebuehrenML * wkKosten;
                                                summeGebuehrenML = summeGebuehrenML + (gebuehren / wkKosten) + gebuehrenML;
                                                break;
                                            }
                                        case (int)OrderTyp.Auslieferung:
                                        case (int)OrderTyp.Verkauf:
                                        case (int)OrderTyp.KaufStücke:
                                            {
                                                // Here anzahlStuecke - nennwert is the stock before
                                                // this order. Scaling both sums by new over old
                                                // stock keeps the average cost: 10 units costing
                                                // 505.5, then Nennwert -4, leaves 6 units and 505.5
                                                // * 6 / 10 = 303.3. If either stock is about zero,
                                                // the sums and istKosten are cleared.
                                                if ((Math.Abs(anzahlStuecke) > ZERO) && (Math.Abs(anzahlStuecke - nennwert) > ZERO))
                                                {
                                                    summeGebuehren = summeGebuehren * anzahlStuecke / (anzahlStuecke - nennwert);
                                                    summeGebuehrenML = summeGebuehrenML * anzahlStuecke / (anzahlStuecke - nennwert);
                                                }
                                                else
                                                {
                                                    summeGebuehren = 0;
                                                    summeGebuehrenML = 0;
                                                    istKosten = 0;
                                                }

                                                break;
                                            }

                                        // Bonus shares add only their fees, while the larger stock
                                        // lowers the average in the recalculation below.
                                        case (int)OrderTyp.Bonusaktie:
                                            {

                                                decimal gebuehrenML = (dep.Courtage ?? 0) + (dep.Spesen ?? 0) + (dep.Gebuehren ?? 0);

                                                decimal gebuehren = (dep.FremdSpesen ?? 0) + (dep.Stueckzinsen ?? 0);

                                                summeGebuehren = summeGebuehren + gebuehren + gebuehrenML * wkKosten;
                                                summeGebuehrenML = summeGebuehrenML + (gebuehren / wkKosten) + gebuehrenML;
                                                break;
                                            }
                                    }

                                    // Outgoing types keep the previous averages, since their
                                    // proportional scaling leaves the ratios unchanged; all other
                                    // types in this branch recompute them.
                                    if (dep.OrderTyp != (int)OrderTyp.KaufStücke && dep.OrderTyp != (int)OrderTyp.Verkauf && dep.OrderTyp != (int)OrderTyp.Auslieferung)
                                    {
                                        if ((Math.Abs(anzahlStuecke) > ZERO) && (Math.Abs(summeGebuehrenML) > ZERO))
                                        {
                                            // Kosten durch Umrechnung neu berechnen
                                            // damit am Ende der Verlaufsrechnung der Wert auch Null ist !!!
                                            gesKosten = summeGebuehren / anzahlStuecke;
                                            // The ratio of the two sums, equal to wkKosten when
                                            // all purchases used one rate.
                                            gesKostenDev = summeGebuehren / summeGebuehrenML;
                                        }
                                        else
                                        {
                                            // Bestand ist 0 => Kosten auf Null setzen (alle schon abgezogen?)
                                            gesKosten = 0;
                                            gesKostenDev = 1;
                                        }
                                    }

                                    break;
                                }

                                // Ausschüttung, Gewinn, Verlust, Faellig
                                case (int)OrderTyp.Gewinn:
                                case (int)OrderTyp.Verlust:
                                case (int)OrderTyp.Ausschüttung:
                                case (int)OrderTyp.Faellig:
                                    // Distributions, gains, losses and maturities add their
                                    // Cashflow with its sign.
                                    istKosten += dep.Cashflow ?? 0;
                                    break;

                                case (int)OrderTyp.Nachkauf:
                                    // Nachkauf always lowers istKosten by the absolute amount,
                                    // whatever the sign of Cashflow.
                                    istKosten -= Math.Abs(dep.Cashflow ?? 0);
                                    break;
                            }
                        }

                        // MittKaufKurs is scaled back by kursFaktor, and both averages are rounded
                        // to six places.
                        dep.Bestand = anzahlStuecke;
                        dep.MittKaufKurs = (gesKosten * kursFaktor).DoRound(6);
                        dep.MittKaufDevKurs = (gesKostenDev).DoRound(6);
                        dep.ZinsUndDivi = istKosten;
                    }

                }
            }
            // Saves only when the unit of work reports changes.
            if ((uow != null) && (uow.Changed()))
            {
                uow.Save();
            }
        }


        public bool IsRunning { get; private set; }
        /// <summary>
        /// True only when nothing is pending and no run is in progress. A stopped cache with
        /// pending work reports false.
        /// </summary>
        public bool IsReady
        {
            get { return (_recalcCache == false && _calculating == false); }
        }

        public void Start()
        {
            // RecalcCache is not awaited, so Start returns before the run ends.
            IsRunning = true;
            if (_recalcCache)
            {
                RecalcCache();
            }
        }

        /// <summary>
        /// The cancelled run returns without clearing its flags, and later requests only mark the
        /// cache pending until Start is called again.
        /// </summary>
        public void Stop()
        {
            _cts?.Cancel();
            IsRunning = false;
        }

        /// <summary>
        /// Compares calendar days only; a null on either side counts as a different day.
        /// </summary>
        private bool IsSameDay(DateTime? date1, DateTime? date2)
        {
            if (!date1.HasValue)
            {
                return false;
            }
            if (!date2.HasValue)
            {
                return false;
            }

            DateTime dateA = date1.Value.Date;
            DateTime dateB = date2.Value.Date;

            return dateA == dateB;
        }

        /// <summary>
        /// Walks day by day from the day before the earliest value date up to today, once per
        /// securities account. Each day's orders for the current account go into the price cache,
        /// which then values that day, and BuchungenSchreiben books the difference.
        /// </summary>
        private void BerechneWertpapierDepotBuchungen(IEnumerable<DepotOrder> depotOrderListAbStartDatum, IEnumerable<Konto> vorhandeneAktienDepots, CancellationToken cancel)
        {
            Stopwatch sw = Stopwatch.StartNew();

            var minDate = new DateTime(1900, 1, 1);
            // Orders without Valuta, or dated on or before 1 January 1900, stay out of the walk.
            var depotOrderList = depotOrderListAbStartDatum.Where(order => order.Valuta.HasValue && order.Valuta.Value > minDate).OrderBy(order => order.Valuta).ToList();
            // Without any dated order, no securities bookings are written and
            // CalculateDepotAccountBalance is not called.
            if (depotOrderList.Count == 0)
            {
                return;
            }

            // The price range and the walk begin one day before the earliest value date, so the
            // first day walked has no orders yet.
            var date = (depotOrderList[0].Valuta ?? DateTime.Today).AddDays(-1);
            WertpapierKursCache.Initialize(date, DateTime.Today);

            var counter = 0;
            foreach (Konto depot in vorhandeneAktienDepots)
            {
                var bestand = 0m;
                var gewinn = 0m;
                var verlust = 0m;
                WertpapierKursCache.ResetWertpapiere();
                // The enumerator restarts for each account, so the whole order list is scanned
                // once per account, and orders of other accounts are skipped.
                var enumerator = depotOrderList.GetEnumerator();
                var nextDate = date.Date;
                var hasNext = enumerator.MoveNext();
                while (nextDate <= DateTime.Today)
                {
                    // Takes every order dated nextDate. The Valuta sort means none are passed
                    // over, while orders dated after today are never reached.
                    while (enumerator.Current != null && hasNext && IsSameDay(enumerator.Current.Valuta, nextDate))
                    {
                        if (enumerator.Current.KontoID == depot.KontoID)
                        {
                            AddOrder(enumerator.Current);
                        }
                        hasNext = enumerator.MoveNext();
                        cancel.ThrowIfCancellationRequested();
                    }
                    // Books the day against the previous state, then calls Bereinigen before
                    // moving to the next day.
                    WertpapierKursCache.BerechneDepotWert(nextDate);
                    BuchungenSchreiben(nextDate, depot, ref bestand, ref gewinn, ref verlust);
                    WertpapierKursCache.Bereinigen();
                    nextDate = nextDate.AddDays(1);
                    counter++;
                    cancel.ThrowIfCancellationRequested();
                }

                #region Update Orders with Calculation
                // Balances are computed from the account's own DepotOrderSet, not from the
                // filtered list.
                depot.CalculateDepotAccountBalance(depot.DepotOrderSet);

                #endregion

            }
            sw.Stop();
        }


        /// <summary>
        /// Turns each object's dated value snapshots into bookings of the change in value, so one
        /// object's bookings add up to its latest value. Example: Gesamtwert 1000, 1200, 1150
        /// yields 1000, 200 and -50.
        /// </summary>
        private void BerechneSachwertDepotBuchungen(IEnumerable<BestandsdepotOrder> bestandsdepotOrderListAbStartDatum, CancellationToken cancel)
        {
            // Groups by account and object name. KontoID is padded to nine digits with
            // InvariantCulture, so equal pairs give equal keys.
            foreach (var group in bestandsdepotOrderListAbStartDatum.GroupBy(d => String.Format(CultureInfo.InvariantCulture, "{0:000000000}|{1}", d?.KontoID, d?.Objektbezeichnung)))
            {
                cancel.ThrowIfCancellationRequested();
                // Entries without a date or dated after today are ignored, and ordering by Datum
                // decides which entry counts as the previous one.
                var ordered = group.Where(d => d.Datum.HasValue && d.Datum.Value.Date <= DateTime.Today).OrderBy(d => d.Datum);
                if (ordered.Any())
                {
                    BestandsdepotOrder last = null;
                    foreach (var d in ordered)
                    {
                        cancel.ThrowIfCancellationRequested();
                        var buch = new DepotBuchungPlain();
                        // The first entry books its full value and later ones the difference to
                        // the previous entry; a missing Gesamtwert counts as 0.
                        if (last == null)
                        {
                            buch.Betrag = d.Gesamtwert ?? 0;
                            buch.BetragHauswaehrung = d.GesamtwertHauswaehung;
                        }
                        else
                        {
                            buch.Betrag = (d.Gesamtwert ?? 0) - (last.Gesamtwert ?? 0);
                            buch.BetragHauswaehrung = d.GesamtwertHauswaehung - last.GesamtwertHauswaehung;
                        }
                        buch.Buchungsdatum = d.Datum ?? DateTime.Today;
                        buch.KontoID = d.KontoID;
                        // Konto is dereferenced without a check, which holds because
                        // CalcDepotBuchungen loads only entries with a Konto.
                        buch.Kontoname = d.Konto.Kontoname;
                        buch.Valuta = d.Datum ?? DateTime.Today;
                        buch.Verwendungszweck = DepotKategorieEnums.GetKategoriename(KategorieEnumDepot.SachwertBuchung) + ": " + d.Objektbezeichnung;
                        buch.Kategoriename = DepotKategorieEnums.GetKategoriename(KategorieEnumDepot.SachwertBuchung);
                        buch.KategorieID1 = (int)KategorieEnumDepot.SachwertBuchung;
                        buch.KontotypId = d.Konto.Kontotyp.AccountType;
                        buch.Kontotyp = d.Konto.KontotypBezeichnung;
                        buch.WaehrungKuerzel = d.Konto.Waehrungskuerzel;
                        lock (_depotBuchungen)
                        {
                            _depotBuchungen.Add(buch);
                        }

                        last = d;
                    }
                }

            }
        }

        /// <summary>
        /// Stock changes by Nennwert, and OrderKaufKurs takes the order's Kurs, so the last order
        /// of a day wins. Kaufwert is reduced by SummeGesamt only for Kauf, Verkauf and
        /// Auslieferung; other types change only the stock and the price.
        /// </summary>
        internal void AddOrder(DepotOrder depotOrder)
        {
            // hole den Bestand vor dem Anlegen oder ändern
            WertpapierCacheItem wp;
            WertpapierKursCache.GetWertpapier(depotOrder.WertpapierID, out wp);
            wp.Bestand += depotOrder.Nennwert ?? 0;
            wp.OrderKaufKurs = depotOrder.Kurs ?? 0;

            if (depotOrder.OrderTypEnum == OrderTyp.Kauf || depotOrder.OrderTypEnum == OrderTyp.Verkauf || depotOrder.OrderTypEnum == OrderTyp.Auslieferung)
            {
                wp.Kaufwert -= depotOrder.SummeGesamt;
            }
        }

        /// <summary>
        /// Tolerance below which amounts and stocks count as zero; also the floor under which
        /// exchange rates are replaced by 1.
        /// </summary>
        internal readonly static decimal ZERO = .00001m;
        /// <summary>
        /// The ref totals carry rounding remainders between days of one account: each booked,
        /// rounded amount is subtracted, and any rest below one cent waits for later days. Example:
        /// if 0.008 has built up and DoRound(2) gives 0.01, one cent is booked and -0.002 carries
        /// over.
        /// </summary>
        internal void BuchungenSchreiben(DateTime date, Konto depot, ref decimal bestand, ref decimal gewinn, ref decimal verlust)
        {
            // Per security, the change in Kaufwert goes to bestand, and the change in market value
            // minus that change is the day's result. Negative results add to verlust and the rest
            // to gewinn, so one day's gains and losses are booked separately, not netted.
            foreach (var wp in WertpapierKursCache.Wertpapiere)
            {
                bestand += wp.Kaufwert - wp.OldKaufWert;
                var g = (wp.Kurswert - wp.OldKursWert) - (wp.Kaufwert - wp.OldKaufWert);
                if (g < 0)
                {
                    verlust += g;
                }
                else
                {
                    gewinn += g;
                }
            }



            var kaufwert = bestand.DoRound(2);
            if (Math.Abs(kaufwert) >= .01M)
            {
                // Stock changes are booked in home currency under the SachwertBuchung category.
                var buch = new DepotBuchungPlain();
                buch.Betrag = kaufwert;
                buch.BetragHauswaehrung = kaufwert;
                buch.Buchungsdatum = date;
                buch.KontoID = depot.KontoID;
                buch.Kontoname = depot.Kontoname;
                buch.Valuta = date;
                buch.Verwendungszweck = "Bestandsänderung " + depot.Kontoname;
                buch.WaehrungKuerzel = WaehrungsCache.Hauswaehrung.Kuerzel;
                buch.Kategoriename = DepotKategorieEnums.GetKategoriename(KategorieEnumDepot.SachwertBuchung);
                buch.KategorieID1 = (int)KategorieEnumDepot.SachwertBuchung;
                buch.KontotypId = depot.Kontotyp.AccountType;
                buch.Kontotyp = depot.KontotypBezeichnung;
                lock (_depotBuchungen)
                {
                    _depotBuchungen.Add(buch);
                }


                bestand -= kaufwert;
            }

            var summeGewinn = gewinn.DoRound(2);
            if (Math.Abs(summeGewinn) >= .01M)
            {
                // Same fields as the stock booking but in the Gewinn category; the Verlust booking
                // below follows the same pattern.
                var buch = new DepotBuchungPlain();
                buch.Betrag = summeGewinn;
                buch.Buchungsdatum = date;
                buch.KontoID = depot.KontoID;
                buch.Kontoname = depot.Kontoname;
                buch.Valuta = date;
                buch.Verwendungszweck = "Aktiengewinn " + depot.Kontoname;
                buch.WaehrungKuerzel = WaehrungsCache.Hauswaehrung.Kuerzel;
                buch.BetragHauswaehrung = summeGewinn;
                buch.Kategoriename = DepotKategorieEnums.GetKategoriename(KategorieEnumDepot.Gewinn);
                buch.KategorieID1 = (int)KategorieEnumDepot.Gewinn;
                buch.KontotypId = depot.Kontotyp.AccountType;
                buch.Kontotyp = depot.KontotypBezeichnung;
                lock (_depotBuchungen)
                {
                    _depotBuchungen.Add(buch);
                }

                gewinn -= summeGewinn;
            }

            var summeVerlust = verlust.DoRound(2);
            if (Math.Abs(summeVerlust) >= .01M)
            {
                var buch = new DepotBuchungPlain();
                buch.Betrag = summeVerlust;
                buch.Buchungsdatum = date;
                buch.KontoID = depot.KontoID;
                buch.Kontoname = depot.Kontoname;
                buch.Valuta = date;
                buch.Verwendungszweck = "Aktienverlust " + depot.Kontoname;
                buch.WaehrungKuerzel = WaehrungsCache.Hauswaehrung.Kuerzel;
                buch.BetragHauswaehrung = summeVerlust;
                buch.Kategoriename = DepotKategorieEnums.GetKategoriename(KategorieEnumDepot.Verlust);
                buch.KategorieID1 = (int)KategorieEnumDepot.Verlust;
                buch.Kontotyp = depot.KontotypBezeichnung;
                buch.KontotypId = depot.Kontotyp.AccountType;
                lock (_depotBuchungen)
                {
                    _depotBuchungen.Add(buch);
                }

                verlust -= summeVerlust;
            }
        }

        #region IDisposable

        /// <summary>
        /// Only the first call does anything. Managed cleanup, including ResetCache, happens only
        /// when disposing is true, so the finalizer only sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Detaches the handlers too, so a disposed cache no longer reacts to changes.
                    ResetCache();
                    _cts?.Dispose();
                    if (null != _recalcNotificationBuffer)
                    {
                        _recalcNotificationBuffer.Dispose();
                        _recalcNotificationBuffer = null;
                    }
                }
                disposedValue = true;
            }
        }

        ~DepotBuchungenCache()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable

    }
}
