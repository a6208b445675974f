using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A category tree.</summary>
    public class Baum : PocoBase
    {
        public int BaumID { get; set; }

        public string Baumbezeichnung { get; set; }

        public CategoryTreeType BaumTyp { get; set; }

        /// <summary>The tree holds the tax categories.</summary>
        public bool IstSteuer { get; set; }

        /// <summary>The five trees have the ids of their <see cref="CategoryTrees"/> values.</summary>
        public CategoryTrees TreeEnum => (CategoryTrees)BaumID;

        /// <summary>The categories of this tree.</summary>
        public IEnumerable<Kategorie> KategorieSet => GetSet<Kategorie>(k => k.BaumID == BaumID);
    }
}
