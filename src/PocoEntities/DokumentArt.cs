/*
 * A document type row with a system id, name, description and system flags; KeywordDokumentArt
 * rows refer to it by DokumentArtID.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A document type.</summary>
    public class DokumentArt : PocoBase
    {
        public int DokumentArtID { get; set; }

        public int SysID { get; set; }

        public string Name { get; set; }

        public string Beschreibung { get; set; }

        public int SysFlags { get; set; }
    }
}
