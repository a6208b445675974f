using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A building savings contract of a financing.</summary>
    public class Bauspar : PocoBase
    {
        public int BausparID { get; set; }
    }
}
