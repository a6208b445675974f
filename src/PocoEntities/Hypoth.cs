using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A mortgage building block of a financing.</summary>
    public class Hypoth : PocoBase
    {
        public int HypothID { get; set; }
    }
}
