/*
 * A start page (dashboard) entity with its id and a Bezeichnung text.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A start page (dashboard).</summary>
    public class Startseite : PocoBase
    {
        public int StartseiteID { get; set; }

        public string Bezeichnung { get; set; }
    }
}
