/*
 * A stored bank entry: an id and a name, with no navigation properties.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A bank.</summary>
    public class Bank : PocoBase
    {
        public int BankID { get; set; }

        public string Bankname { get; set; }
    }
}
