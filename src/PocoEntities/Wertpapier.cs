using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Wertpapier : PocoBase
    {
        public int WertpapierID { get; set; }

        /// <summary>The ISO code of the currency the security is priced in.</summary>
        public string Waehrung { get; set; }

        /// <summary>The price divisor, e.g. 100 for prices in percent.</summary>
        public decimal? Kursfaktor { get; set; }

        public static void PreloadDataAndAllNavigationSets(IUnitOfWork uow)
        {
            uow.GetRepository<Wertpapier>().GetAll();
        }
    }
}
