using Rendazo.DalraNex.DatabaseAccess;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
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
        public static IUnityContainer Open(string dataFile)
        {
            Close();
            var provider = new UnitOfWorkProvider(XmlDataStore.Open(dataFile));
            var container = new UnityContainer();
            DataProviderContainer.Container = container;
            DataProviderContainer.UnitOfWorkProvider = provider;
            DataProviderContainer.DefaultUnitOfWork = provider.GetUnitOfWork("Default");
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
            DataProviderContainer.DefaultUnitOfWork?.Dispose();
            DataProviderContainer.DefaultUnitOfWork = null;
            DataProviderContainer.UnitOfWorkProvider = null;
            DataProviderContainer.Container?.Dispose();
            DataProviderContainer.Container = null;
        }
    }
}
