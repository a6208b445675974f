using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A folder of documents.</summary>
    public class DokumentOrdner : PocoBase
    {
        public int DokumentOrdnerID { get; set; }
    }
}
