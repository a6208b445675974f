using System;
using System.Threading;
using System.Windows.Threading;
using Rendazo.DalraNex.DatabaseAccess;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.WaehrungsHelper;
using Rendazo.DalraNex.Services.WertpapierHelper;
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
        private static DepotBuchungenCache _depotBuchungenCache;
        private static Dispatcher _depotDispatcher;
        private static DispatcherFrame _depotFrame;

        public static IUnityContainer Open(string dataFile)
        {
            Close();
            var provider = new UnitOfWorkProvider(XmlDataStore.Open(dataFile));
            var container = new UnityContainer();
            DataProviderContainer.Container = container;
            DataProviderContainer.UnitOfWorkProvider = provider;
            DataProviderContainer.DefaultUnitOfWork = provider.GetUnitOfWork("Default");

            var waehrungsCache = new WaehrungsCache { UnitOfWork = DataProviderContainer.DefaultUnitOfWork };
            var waehrungsCalculator = new WaehrungsCalculator { Cache = waehrungsCache };
            Money.WaehrungsInfo = waehrungsCache;
            Money.WaehrungsConverter = waehrungsCalculator;
            container.RegisterInstance<IWaehrungsCache>(waehrungsCache);
            container.RegisterInstance<IWaehrungsCalculator>(waehrungsCalculator);
            _depotBuchungenCache = new DepotBuchungenCache();
            container.RegisterInstance<IDepotBuchungenCache>(_depotBuchungenCache);
            StartDepotBuchungenCache(_depotBuchungenCache);
            return container;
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
            DataProviderContainer.DefaultUnitOfWork?.Dispose();
            DataProviderContainer.DefaultUnitOfWork = null;
            DataProviderContainer.UnitOfWorkProvider = null;
            DataProviderContainer.Container?.Dispose();
            DataProviderContainer.Container = null;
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
