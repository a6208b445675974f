using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A document folder; LeftID and RightID are its nested-set bounds.</summary>
    public class DokumentOrdner : PocoBase
    {
        public int DokumentOrdnerID { get; set; }

        public string Name { get; set; }

        /// <summary>The id of the parent folder; a root folder holds its own id.</summary>
        public int ParentFolder { get; set; }

        public int LeftID { get; set; }

        public int RightID { get; set; }
    }
}
