using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A tax estimate of a tax year.</summary>
    public class Steuerschaetzer : PocoBase
    {
        public int SteuerschaetzerID { get; set; }

        public int steuerjahrID { get; set; }

        public decimal? VorschauergebnisBetrag { get; set; }
    }
}
