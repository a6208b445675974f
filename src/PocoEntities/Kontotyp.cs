using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Kontotyp : PocoBase
    {
        public int KontotypID { get; set; }
    }
}
