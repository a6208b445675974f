/*
 * A reminder entity with only its ErinnerungID; IMarkablePoco entries expose one.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A reminder.</summary>
    public class Erinnerung : PocoBase
    {
        public int ErinnerungID { get; set; }
    }
}
