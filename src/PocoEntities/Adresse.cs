using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Adresse : PocoBase
    {
        public int AdresseID { get; set; }
    }
}
