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

        public static IUnityContainer Open(string dataFile)
        {
            Close();
            CreateSettings();
            var container = new UnityContainer();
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
    }
}
