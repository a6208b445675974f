using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A vehicle of the vehicle costs.</summary>
    public class VDAutoTyp : PocoBase
    {
        public int VDAutoTypID { get; set; }
    }
}
