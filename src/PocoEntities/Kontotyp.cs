using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.LetsTrade.Constanten;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>An account type (Kontoart).</summary>
    public class Kontotyp : PocoBase
    {
        /// <summary>The id of the securities depot type.</summary>
        public const int Wertpapier = 501;

        public int KontotypID { get; set; }

        public string Bezeichnung { get; set; }

        public AccountType AccountType { get; set; }
    }
}
