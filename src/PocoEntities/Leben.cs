using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A life insurance building block of a financing.</summary>
    public class Leben : PocoBase
    {
        public int LebenID { get; set; }
    }
}
