using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A bank connection of an address.</summary>
    public class Bankverbindung : PocoBase
    {
        public int BankverbindungID { get; set; }
    }
}
