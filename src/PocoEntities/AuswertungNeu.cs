/*
 * A stored report definition: an id and a Group text, with no links.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A report definition.</summary>
    public class AuswertungNeu : PocoBase
    {
        public int AuswertungNeuID { get; set; }

        public string Group { get; set; }
    }
}
