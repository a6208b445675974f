using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A category tree.</summary>
    public class Baum : PocoBase
    {
        public int BaumID { get; set; }

        public int? Typ { get; set; }
    }
}
