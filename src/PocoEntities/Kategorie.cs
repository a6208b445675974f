using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A booking category.</summary>
    public class Kategorie : PocoBase
    {
        public int KategorieID { get; set; }

        /// <summary>The tree the category belongs to.</summary>
        public int? BaumID { get; set; }
    }
}
