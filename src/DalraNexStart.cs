using Rendazo.DalraNex.DatabaseAccess;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Configurations.Data;
using Rendazo.DalraNex.Services.Infocenter;
using Rendazo.DalraNex.Services.Interfaces;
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
            UserConfig.CreateInstance();
            Config.CreateInstance();
            container.RegisterInstance<IPerformanceTracker>(new PerformanceTracker());
            container.RegisterInstance<IInfocenterDataManager>(new InfocenterDataManager(DataProviderContainer.DefaultUnitOfWork));
            return container;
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
