using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A mark that entries can carry.</summary>
    public class Kennzeichnung : PocoBase
    {
        public int KennzeichnungID { get; set; }
    }
}
