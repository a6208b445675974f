/*
 * A document keyword with system id, name, data type and system flags; KeywordDokumentArt ties it
 * to document types by KeywordID.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A keyword of documents.</summary>
    public class Keyword : PocoBase
    {
        public int KeywordID { get; set; }

        public int SysID { get; set; }

        public string Name { get; set; }

        /// <summary>1 text, 2 date.</summary>
        public int Datentyp { get; set; }

        public int SysFlags { get; set; }
    }
}
