/*
 * A join row that assigns one keyword to one document type through KeywordID and DokumentArtID,
 * with its own system flags.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A keyword of a document type.</summary>
    public class KeywordDokumentArt : PocoBase
    {
        public int KeywordDokumentArtID { get; set; }

        public int KeywordID { get; set; }

        public int DokumentArtID { get; set; }

        public int SysFlags { get; set; }
    }
}
