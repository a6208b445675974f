/*
 * A booking category in a parent/child tree. OnDeleting moves every reference to it over to
 * ReplaceKategorieOnDelete. It rewrites the five category slots of bookings and schedules, budget
 * assignments, and the parent link of direct children, so these rows keep a valid category once
 * this one is removed. When no replacement is set, nothing is redirected.
 */
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A booking category.</summary>
    public class Kategorie : PocoBase
    {
        private Kategorie _parentKategorie;

        public int KategorieID { get; set; }

        public int? BaumID { get; set; }

        public string Kategoriename { get; set; }

        public bool? Fixkosten { get; set; }

        public int? Ident { get; set; }

        public int? SortierID { get; set; }

        public int? ParentKategorieID { get; set; }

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

        /// <summary>The tree the category belongs to.</summary>
        public int? Tree => BaumID;

        /// <summary>The category that takes over the references when this one is deleted.</summary>
        public Kategorie ReplaceKategorieOnDelete { get; set; }

        /// <summary>
        /// Loads all categories through the unit of work's repository and discards the result, so
        /// the call only has the rows fetched.
        /// </summary>
        public static void PreloadDataAndAllNavigationSets(IUnitOfWork uow)
        {
            uow.GetRepository<Kategorie>().GetAll();
        }

        /// <summary>Hands the references to this category on to ReplaceKategorieOnDelete.</summary>
        protected internal override void OnDeleting()
        {
            if (ReplaceKategorieOnDelete == null)
            {
                return;
            }
            var id = KategorieID;
            var neu = ReplaceKategorieOnDelete.KategorieID;
            // Every matching slot of a booking is moved, not just the first; e.g. KategorieID1 = 7
            // and KategorieID3 = 7 with replacement 9 both become 9.
            foreach (var b in GetSet<Buchung>(b => new[] { b.KategorieID1, b.KategorieID2, b.KategorieID3, b.KategorieID4, b.KategorieID5 }.Contains(id)))
            {
                if (b.KategorieID1 == id) b.KategorieID1 = neu;
                if (b.KategorieID2 == id) b.KategorieID2 = neu;
                if (b.KategorieID3 == id) b.KategorieID3 = neu;
                if (b.KategorieID4 == id) b.KategorieID4 = neu;
                if (b.KategorieID5 == id) b.KategorieID5 = neu;
            }
            foreach (var t in GetSet<Termin>(t => new[] { t.KategorieID1, t.KategorieID2, t.KategorieID3, t.KategorieID4, t.KategorieID5 }.Contains(id)))
            {
                if (t.KategorieID1 == id) t.KategorieID1 = neu;
                if (t.KategorieID2 == id) t.KategorieID2 = neu;
                if (t.KategorieID3 == id) t.KategorieID3 = neu;
                if (t.KategorieID4 == id) t.KategorieID4 = neu;
                if (t.KategorieID5 == id) t.KategorieID5 = neu;
            }
            foreach (var z in GetSet<BudgetZuordnung>(z => z.KategorieID == id))
            {
                z.KategorieID = neu;
            }
            // Children get the replacement through the ParentKategorie setter, which updates
            // ParentKategorieID as well as the cached parent. Only direct children move;
            // grandchildren stay under their own parent.
            foreach (var k in GetSet<Kategorie>(k => k.ParentKategorieID == id))
            {
                k.ParentKategorie = ReplaceKategorieOnDelete;
            }
        }
    }
}
