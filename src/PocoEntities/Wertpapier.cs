using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A security.</summary>
    public class Wertpapier : PocoBase
    {
        public int WertpapierID { get; set; }
    }
}
