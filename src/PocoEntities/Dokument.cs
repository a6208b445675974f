/*
 * A document entity; DokumentInOrdners is not stored on it but found on each read by filtering
 * DokumentInOrdner rows on DokumentID.
 */
using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A stored document.</summary>
    public class Dokument : PocoBase
    {
        public int DokumentID { get; set; }

        public ICollection<DokumentInOrdner> DokumentInOrdners => GetSet<DokumentInOrdner>(d => d.DokumentID == DokumentID);
    }
}
