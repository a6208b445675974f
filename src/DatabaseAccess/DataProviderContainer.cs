using Unity;

namespace Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces
{
    /// <summary>The services and the units of work of the open data file, set up by the start.</summary>
    public static class DataProviderContainer
    {
        public static IUnityContainer Container { get; set; }

        public static IUnitOfWork DefaultUnitOfWork { get; set; }

        public static IUnitOfWorkProvider UnitOfWorkProvider { get; set; }

        /// <summary>The registered instance, or null when nothing is registered.</summary>
        public static T Resolve<T>()
        {
            return Container != null && Container.IsRegistered<T>() ? Container.Resolve<T>() : default(T);
        }
    }
}
