using System.Collections.Generic;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A category tree.</summary>
    public class Baum : PocoBase
    {
        public int BaumID { get; set; }

        public string Baumbezeichnung { get; set; }

        /// <summary>The kind of the tree, the same as the Typ of its category templates.</summary>
        public int? Typ { get; set; }

        public CategoryTrees TreeEnum => (CategoryTrees)BaumID;

        public CategoryTreeType BaumTyp => (CategoryTreeType)Typ.GetValueOrDefault();

        public bool IstSteuer => BaumTyp == CategoryTreeType.Steuer;

        public bool IstUmsatzsteuer => BaumTyp == CategoryTreeType.Umsatzsteuer;

        public bool IstUeberschuss => BaumTyp == CategoryTreeType.Ueberschuss;

        /// <summary>The categories of this tree.</summary>
        public IEnumerable<Kategorie> KategorieSet => GetSet<Kategorie>(k => k.BaumID == BaumID);

        public static void PreloadDataAndAllNavigationSets(IUnitOfWork uow)
        {
            uow.GetRepository<Baum>().GetAll();
        }
    }
}
