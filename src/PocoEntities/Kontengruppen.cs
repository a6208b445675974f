/*
 * An account group entity that carries only its KontengruppenID.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A group of accounts.</summary>
    public class Kontengruppen : PocoBase
    {
        public int KontengruppenID { get; set; }
    }
}
