/*
 * Links one document to one folder by nullable ids. Each navigation property reads through
 * GetEntity with its id and a cached reference, and each setter keeps that cached reference and
 * the id in step.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A document filed in a folder.</summary>
    public class DokumentInOrdner : PocoBase
    {
        private Dokument _dokument;
        private DokumentOrdner _dokumentOrdner;

        public int DokumentInOrdnerID { get; set; }

        public int? DokumentID { get; set; }

        public int? DokumentOrdnerID { get; set; }

        public Dokument Dokument
        {
            get => GetEntity(DokumentID, _dokument);
            set
            {
                _dokument = value;
                // Assigning null also clears DokumentID, so the link then points at no document.
                DokumentID = value?.DokumentID;
            }
        }

        public DokumentOrdner DokumentOrdner
        {
            get => GetEntity(DokumentOrdnerID, _dokumentOrdner);
            set
            {
                _dokumentOrdner = value;
                DokumentOrdnerID = value?.DokumentOrdnerID;
            }
        }
    }
}
