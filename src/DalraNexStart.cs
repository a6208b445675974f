using Microsoft.Practices.Prism.PubSubEvents;
using Rendazo.DalraNex.DatabaseAccess;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Configurations.Data;
using Rendazo.DalraNex.Services.FileAccess;
using Rendazo.DalraNex.Services.FileAccess.Interfaces;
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
        /// <summary>The program's one file access; it tells its listeners of each data file opened and closed.</summary>
        private static readonly DataFileAccess DataFileAccess = new DataFileAccess();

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
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance<IFileAccess>(DataFileAccess);
            FileAccessContainer.FileAccess = DataFileAccess;
            StatusbarProvider.CreateStatusbarProvider(container);
            var baumManager = new BaumManager();
            baumManager.Init(DataProviderContainer.DefaultUnitOfWork);
            container.RegisterInstance<IBaumManager>(baumManager);
            DataFileAccess.Open(dataFile);
            return container;
        }

        /// <summary>Releases the open data file.</summary>
        public static void Close()
        {
            DataFileAccess.Close();
            DataProviderContainer.DefaultUnitOfWork?.Dispose();
            DataProviderContainer.DefaultUnitOfWork = null;
            DataProviderContainer.UnitOfWorkProvider = null;
            DataProviderContainer.Container?.Dispose();
            DataProviderContainer.Container = null;
        }
    }
}
