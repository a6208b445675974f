using System;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.LetsTrade.Contracts;
using Rendazo.DalraNex.Services.Base;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Configurations.Data;
using Rendazo.DalraNex.Services.Configurations.Einstellungen;
using Rendazo.DalraNex.Services.FileAccess;
using Rendazo.DalraNex.Services.FileAccess.Interfaces;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.Interfaces.Prognose;
using Rendazo.DalraNex.Services.Prognose;
using Rendazo.DalraNex.Services.WaehrungsHelper;
using Rendazo.DalraNex.Services.WertpapierHelper;
using Rendazo.DalraNex.Services.Infocenter;
using Unity;

namespace Rendazo.DalraNex.Services
{
    /// <summary>
    /// The start: does what the host program does before the services are used. It opens (or creates) a data file,
    /// sets up <see cref="DataProviderContainer"/> with a container of the real classes and creates what the code
    /// expects to exist.
    /// </summary>
    public static class DalraNexStart
    {
        /// <summary>The per-machine settings file; the recent-files list is kept beside it.</summary>
        public const string ConfigFile = "AppConfig.xml";

        private static FileAccessService _fileAccess;

        private static DepotBuchungenCache _depotBuchungenCache;
        private static Dispatcher _depotDispatcher;
        private static DispatcherFrame _depotFrame;

        /// <summary>Opens (or creates) the data file and registers the start's services into the program's container.</summary>
        /// <param name="dataFile">The data file.</param>
        /// <param name="container">
        /// The program's container, with the modules it hands in already registered: tax preview
        /// (<see cref="ISteuervorschauExtern"/>), rules (<see cref="IRuleManager"/>), reports
        /// (<c>IAuswertungManager&lt;AuswertungNeu&gt;</c>), payment reminders (<see cref="IZeManager"/>) and quick entry
        /// (<c>IBseManager</c>); a new container when none is given.
        /// </param>
        public static IUnityContainer Open(string dataFile, IUnityContainer container = null)
        {
            Close();
            CreateSettings();
            container = container ?? new UnityContainer();
            DataProviderContainer.Container = container;
            container.RegisterInstance<IFileAccess>(_fileAccess);
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            StatusbarProvider.CreateStatusbarProvider(container);
            _fileAccess.Open(dataFile);
            var baumManager = new BaumManager();
            baumManager.Init(DataProviderContainer.DefaultUnitOfWork);
            container.RegisterInstance<IBaumManager>(baumManager);
            MRUList.Instance.Add(_fileAccess.Filename);
            ApplySettings();
            container.RegisterInstance<IPrognoseCache>(CreatePrognoseCache(DataProviderContainer.DefaultUnitOfWork));

            var waehrungsCache = new WaehrungsCache { UnitOfWork = DataProviderContainer.DefaultUnitOfWork };
            var waehrungsCalculator = new WaehrungsCalculator { Cache = waehrungsCache };
            Money.WaehrungsInfo = waehrungsCache;
            Money.WaehrungsConverter = waehrungsCalculator;
            container.RegisterInstance<IWaehrungsCache>(waehrungsCache);
            container.RegisterInstance<IWaehrungsCalculator>(waehrungsCalculator);
            _depotBuchungenCache = new DepotBuchungenCache();
            container.RegisterInstance<IDepotBuchungenCache>(_depotBuchungenCache);
            StartDepotBuchungenCache(_depotBuchungenCache);
            container.RegisterInstance<IPerformanceTracker>(new PerformanceTracker());
            container.RegisterInstance<IInfocenterDataManager>(new InfocenterDataManager(DataProviderContainer.DefaultUnitOfWork));
            return container;
        }

        /// <summary>The forecast with all its workers; they get the unit of work after they are added.</summary>
        private static PrognoseCache CreatePrognoseCache(IUnitOfWork unitOfWork)
        {
            var prognoseCache = new PrognoseCache();
            prognoseCache.AddWorker(new PrognoseWorkerKontostaende());
            prognoseCache.AddWorker(new PrognoseWorkerErwartet());
            prognoseCache.AddWorker(new PrognoseWorkerErwartetUeberfaellig());
            prognoseCache.AddWorker(new PrognoseWorkerVorgemerkt());
            prognoseCache.AddWorker(new PrognoseWorkerVorgemerktZukuenftig());
            prognoseCache.AddWorker(new PrognoseWorkerAnstehend());
            prognoseCache.AddWorker(new PrognoseWorkerZukuenftig());
            prognoseCache.AddWorker(new PrognoseWorkerTerminUndDauerauftrag());
            prognoseCache.AddWorker(new PrognoseWorkerStatischePrognose());
            prognoseCache.AddWorker(new PrognoseWorkerSteuervorschau());
            prognoseCache.AddWorker(new PrognoseWorkerBudgetPrognose());
            prognoseCache.SetUnitOfWork(unitOfWork);
            return prognoseCache;
        }

        /// <summary>Releases the open data file.</summary>
        public static void Close()
        {
            if (_depotBuchungenCache != null)
            {
                _depotBuchungenCache.ResetCache();
                _depotBuchungenCache.Dispose();
                _depotBuchungenCache = null;
                _depotFrame.Continue = false;
                _depotDispatcher.BeginInvoke(DispatcherPriority.Send, (Action)(() => { }));
                _depotDispatcher = null;
            }
            _fileAccess?.Close();
            DataProviderContainer.Container?.Dispose();
            DataProviderContainer.Container = null;
        }

        /// <summary>
        /// Once per program: the settings store with the settings file and recent-files list, the file access,
        /// and the settings' sync with the data file (Configuration hears the file events).
        /// </summary>
        private static void CreateSettings()
        {
            if (_fileAccess != null)
            {
                return;
            }
            UserConfig.CreateInstance();
            Config.CreateInstance();
            Config.Load(ConfigFile);
            _fileAccess = new FileAccessService();
            FileAccessContainer.FileAccess = _fileAccess;
            Configuration.Instance.UpdateFileAccessEvent();
        }

        /// <summary>Hands the read settings on to those that only the setters tell.</summary>
        private static void ApplySettings()
        {
            ProgrammEinstellungen.UpdateLogParameterDefault();
            ConfigurationProvider.Instance.ProgrammEinstellungenOnlineCenterSaveEmpfaenger = ProgrammEinstellungen.OnlineCenterSaveEmpfaenger;
            ConfigurationProvider.Instance.ProgrammEinstellungenLoggingLog = ProgrammEinstellungen.LoggingLog;
            ConfigurationProvider.Instance.KlassischeDatumsansicht = ProgrammEinstellungen.KlassischeDatumsansicht;
            LetsTradeApp.Instance.GetAdapter().SetFeature("CreateMultiDebit", ProgrammEinstellungen.AutomatischSammlerVersenden);
            LetsTradeApp.Instance.GetAdapter().SetFeature("ExecuteKernelRecipientRule", ProgrammEinstellungen.EmpfaengerregelAktivieren);
        }

        /// <summary>
        /// Starts the depot booking cache on its own thread, which runs a dispatcher loop for it. The loop runs in a
        /// frame of its own: Mono's Dispatcher.Run shares one frame among all threads, so it works only once.
        /// </summary>
        private static void StartDepotBuchungenCache(DepotBuchungenCache cache)
        {
            _depotFrame = new DispatcherFrame();
            var frame = _depotFrame;
            using (var gestartet = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    _depotDispatcher = Dispatcher.CurrentDispatcher;
                    try
                    {
                        cache.InitCache();
                    }
                    finally
                    {
                        gestartet.Set();
                    }
                    Dispatcher.PushFrame(frame);
                }) { IsBackground = true, Name = "DepotBuchungenCache" };
                thread.Start();
                gestartet.Wait();
            }
        }
    }
}
