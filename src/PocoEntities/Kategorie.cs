using System.ComponentModel.DataAnnotations.Schema;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    public class Kategorie : PocoBase
    {
        private Kategorie _parentKategorie;

        public int KategorieID { get; set; }

        /// <summary>The category tree.</summary>
        public int? BaumID { get; set; }

        public string Kategoriename { get; set; }

        public bool? Fixkosten { get; set; }

        public int? ParentKategorieID { get; set; }

        /// <summary>The nested-set codes along the category tree (see <see cref="TrieCode"/>).</summary>
        public int TrieCodeLeftID { get; set; }

        public int TrieCodeRightID { get; set; }

        public Kategorie ParentKategorie
        {
            get => GetEntity(ParentKategorieID, _parentKategorie);
            set
            {
                _parentKategorie = value;
                ParentKategorieID = value?.KategorieID;
            }
        }
    }
}
