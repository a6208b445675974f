using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.LetsTrade.Constanten;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>An account type (Kontoart).</summary>
    public class Kontotyp : PocoBase
    {
        public int KontotypID { get; set; }

        public AccountType AccountType { get; set; }
    }
}
